/*
 * Shows the result of opening a gacha prize that grants fragments (tokens) of a premium research,
 * and animates those fragments filling the research's level bar. AssociateWith fills the labels
 * and the starting level and progress from the research template and the player's research in the
 * market system's backup. ShowAnimatedInternal then builds a DOTween sequence that slides in the
 * header and footer and, level by level, tweens the bar, shows level-ups with particles and stops
 * at max level. CreateInitialState gives both the same starting point, and the money area is shown
 * or hidden separately.
 */
using System;
using zaltanix.coreserver.calls.gachas;
using zaltanix.corebase.user;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Utils;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    public class GachaOpeningMenu : MarketMenu
    {
        /// <summary>
        /// Seconds needed to fill an entire bar; each fill step scales this by the fraction of the
        /// bar it covers, so going from 40% to 100% takes 1.2 seconds.
        /// </summary>
        private const float FRAGMENTS_ANIMATION_DURATION = 2f;
        [SerializeField] private CanvasGroup _headerArea;
        [SerializeField] private CanvasGroup _footerArea;
        [SerializeField] private CanvasGroup _moneyArea;
        [SerializeField, Header("References")]
        private TextMeshProUGUI _nameLabel;
        [SerializeField] private TextMeshProUGUI _descriptionLabel;
        [SerializeField] private TextMeshProUGUI _typeLabel;
        [SerializeField] private GameObject _newArea;
        [SerializeField] private TextMeshProUGUI _amountLabel;
        [SerializeField] private TextMeshProUGUI _levelLabel;
        [SerializeField] private TextMeshProUGUI _nextLevelLabel;
        [SerializeField] private TextMeshProUGUI _fragmentsLabel;
        [SerializeField] private Slider _levelProgress;
        [SerializeField] private Button _backgroundButton;
        [SerializeField] private ParticleSystem _levelUpParticles;
        [SerializeField] private TextMeshProUGUI _moneyLabel;
        [Inject] private MarketGameStaticModel _staticModel;
        [Inject(Id = "localplayer")]
        private MarketGameDynamicModel _dynamicModel;
        [Inject]
        private MarketSystem _marketSystem;
        private GachaPrizesModel _prize;
        /// <summary>
        /// Starts true so a hide before any ShowMoneyData call still animates the money area out;
        /// ShowMoneyData and HideMoneyData keep it in step.
        /// </summary>
        private bool _isMoneyDataVisible = true;
        public Action onBackgroundClicked;
        private Zaltanix.IdleMarket.PremiumResearch.PremiumResearchStaticModel _researchTemplate;


        /// <summary>
        /// Derives the bar's starting point from the template and the player's research. With no
        /// template it logs and returns a new level-0 state with 0 of 1 tokens. With no player
        /// research it is new at level 0, needing TokensNeeded[0]. At or above max_level both token
        /// counts are the last TokensNeeded entry, so the bar reads full. Otherwise it uses the
        /// player's tokens against TokensNeeded[level]; for example, level 2 with 7 tokens and
        /// TokensNeeded [10, 20, 30] gives 7 of 30.
        /// </summary>
        private GachaState CreateInitialState(GachaPrizesModel prize)
        {
            string researchId = prize.json;
            var researchTemplate = _staticModel.GetResearch(researchId);
            var playerResearch = _marketSystem.researchesBackup.Get(researchId);
            var isNew = playerResearch == null;

            var state = new GachaState();
            if (researchTemplate == null)
            {
                Debug.LogError("Template " + researchId + " not found when opening a gacha");
                state.isNew = true;
                state.isAtMaxLevel = false;
                state.level = 0;
                state.currentTokens = 0;
                state.requiredTokens = 1;
                return state;
            }

            if (isNew)
            {
                state.isNew = true;
                state.isAtMaxLevel = false;
                state.level = 0;
                state.currentTokens = 0;
                state.requiredTokens = (int) researchTemplate.TokensNeeded[0];
            }
            else
            {
                state.isNew = false;
                state.isAtMaxLevel = playerResearch.level >= researchTemplate.max_level;
                state.level = playerResearch.level;
                if (state.isAtMaxLevel)
                {
                    state.currentTokens =
                        (int)researchTemplate.TokensNeeded[researchTemplate.TokensNeeded.Length - 1];
                    state.requiredTokens =
                        (int)researchTemplate.TokensNeeded[researchTemplate.TokensNeeded.Length - 1];
                }
                else
                {
                    state.currentTokens = playerResearch.tokens;
                    state.requiredTokens = (int) researchTemplate.TokensNeeded[state.level];
                }
            }
            
            return state;
           
        }
        public void AssociateWith(GachaPrizesModel prize)
        {
            // The prize is kept for ShowAnimatedInternal, which rebuilds the initial state from
            // it; its json field serves as the research id and its value as the fragment count.
            _prize = prize;
            _researchTemplate = _staticModel.GetResearch(prize.json);
            if (_researchTemplate == null)
            {
                Debug.LogError("#Gacha# No research of type " + prize.json + " found.");
                // Returning here leaves _researchTemplate null, so the animated show displays no
                // research data and fills no bar.
                return;
            }

            string tokensFormat = Language.Get("UI_GACHA_FRAGMENTS", "UI");
            _nameLabel.text = Language.Get(_researchTemplate.id, "RESEARCHES");
            _descriptionLabel.text = _researchTemplate.GetDescriptionBonus(0);
            _amountLabel.text = string.Format(tokensFormat, prize.value.ToString("N0"));

            // Tiers other than 0, 1 and 2 leave the type label with its previous text.
            switch (_researchTemplate.tier)
            {
                case 0:
                    _typeLabel.text = Language.Get("TIER_COMMON", "RESEARCHES");
                    break;
                case 1:
                    _typeLabel.text = Language.Get("TIER_SPECIAL", "RESEARCHES");
                    break;
                case 2:
                    _typeLabel.text = Language.Get("TIER_COLLECTOR", "RESEARCHES");
                    break;
            }
            
            GachaState state = CreateInitialState(prize);
 
            // At max level the next-level label shows the max-reached text instead of level + 1.
            if (state.isAtMaxLevel)
            {
                DisplayMaxLevelData(state.isNew, state.level, state.requiredTokens);
                return;
            }
            
            DisplayData(state.isNew, state.level, state.currentTokens, state.requiredTokens, state.level + 1);

        }
        
        protected override Sequence ShowAnimatedInternal(float duration = 0.2f)
        {
            var initialState = CreateInitialState(_prize);
            int requiredTokens = initialState.requiredTokens;
            int tokensAmount = _prize.value;
            var sequence = DOTween.Sequence();
        
            // With no template neither display callback is added and the fill loop below never
            // runs, so only the header and footer animate.
            if (initialState.isAtMaxLevel)
            {
                sequence.AppendCallback(()=> DisplayMaxLevelData(initialState));
            }
            else if (_researchTemplate != null)
            {
                sequence.AppendCallback(()=> DisplayData(initialState));
            }
            
            sequence.Append(UIAnimations.ShowVerticalIn(_headerArea, duration, -100));
            sequence.Join(UIAnimations.ShowVerticalIn(_footerArea, duration, 100));
            sequence.AppendInterval(1); // wait for the intro animation to complete.
            
            // GachaState is a struct, so this copy is advanced by the loop while the callback
            // appended above keeps the untouched initial values.
            var state = initialState;
            int currentLevel = state.level;

            // Each pass fills the bar for one level until the prize tokens run out or max level is
            // reached. Example with TokensNeeded [10, 20, 30], max_level 3, starting at level 0
            // with 4 tokens and a prize of 30: pass one fills 4 to 10 over 1.2 s linearly, leaving
            // 24; pass two fills 0 to 20 over 2 s, leaving 4; pass three fills 0 to 4 of 30 over
            // about 0.27 s with OutQuad, leaving 0, which ends the loop.
            while (_researchTemplate != null && tokensAmount > 0 && !state.isAtMaxLevel)
            {
                state.isAtMaxLevel = currentLevel >= _researchTemplate.max_level;

                int startLevel;
                int startTokens;
                int currentTokens;
                int addedTokens;
                
                // Once the level reaches max_level no tokens are added, the bar is shown full
                // against the last TokensNeeded entry, and the true isAtMaxLevel flag ends the
                // loop even if prize tokens remain.
                if (state.isAtMaxLevel)
                {
                    currentLevel -= 1;
                    startLevel = currentLevel;
                    requiredTokens =
                        (int)_researchTemplate.TokensNeeded[_researchTemplate.TokensNeeded.Length - 1];
                    startTokens = requiredTokens;
                    currentTokens = requiredTokens;

                    addedTokens = 0;
                    sequence.AppendCallback(() => DisplayMaxLevelData(state.isNew, currentLevel, requiredTokens));
                }
                else
                {
                    // Set up the data for the animation
                    startLevel = currentLevel;
                    startTokens = state.currentTokens;
                    requiredTokens = (int)_researchTemplate.TokensNeeded[currentLevel];
                    // The fill is capped at this level's requirement; anything above it carries
                    // over to the next pass through tokensAmount.
                    currentTokens = Mathf.Min(state.currentTokens + tokensAmount, requiredTokens);
                    addedTokens = currentTokens - startTokens;
                
                    // Use a linear ease if there are more fragments to add after this one
                    var ease = tokensAmount - addedTokens > 0 ? Ease.Linear : Ease.OutQuad;
                    float startProgress = (float)startTokens / requiredTokens;
                    float adjustedDuration = ((float)currentTokens / requiredTokens - startProgress) * FRAGMENTS_ANIMATION_DURATION;
                    sequence.Append(AnimateLevelUp(state.isNew, startTokens, currentTokens, currentLevel, startLevel + 1, adjustedDuration, ease));
                }

                sequence.AppendInterval(0.5f); // wait between animations

                // Only a completely filled level resets the carried token count to 0 for the next
                // pass; a partial fill always uses up all remaining tokens and ends the loop.
                tokensAmount -= addedTokens;
                if (currentTokens >= requiredTokens)
                {
                    state.currentTokens = 0;
                }
                currentLevel++;
            }

            return sequence;
        }

        private void DisplayData(GachaState state)
        {
            DisplayData(state.isNew, state.level, state.currentTokens, state.requiredTokens, state.level + 1);
        }
        
        /// <summary>
        /// Sets every level-dependent widget for a level still below max: the level and next-level
        /// labels, the current/required fragment text, the slider as a 0 to 1 fraction, the new
        /// badge and the bonus description for that level.
        /// </summary>
        private void DisplayData(bool isNew, int level, int currentTokens, int requiredTokens, int nextLevel)
        {
            string levelFormat = Language.Get("UI_PARKING_LEVEL", "UI");
            string description = Language.Get(_researchTemplate.id + "_DESCRIPTION", "RESEARCHES");
            float progress = (float)currentTokens / requiredTokens;
  
            _levelLabel.text = string.Format(levelFormat, level.ToString("N0"));
            _nextLevelLabel.text = string.Format(levelFormat, nextLevel.ToString("N0"));
            _fragmentsLabel.text = $"{currentTokens}/{requiredTokens}"; 
            _levelProgress.value = progress;
            _newArea.gameObject.SetActive(isNew);
            _descriptionLabel.text = _researchTemplate.GetDescriptionBonus(level);
        }
        
        private void DisplayMaxLevelData(GachaState state)
        {
            DisplayMaxLevelData(state.isNew, state.level, state.requiredTokens);
        }

        /// <summary>
        /// Same as DisplayData, but with the max-reached text as the next level and a full bar
        /// showing requiredTokens on both sides.
        /// </summary>
        private void DisplayMaxLevelData(bool isNew, int level, int requiredTokens)
        {
            string levelFormat = Language.Get("UI_PARKING_LEVEL", "UI");
            string description = Language.Get(_researchTemplate.id + "_DESCRIPTION", "RESEARCHES");
            string nextLevel = Language.Get("UI_MAX_REACHED", "UI");
            float progress = 1;

            _levelLabel.text = string.Format(levelFormat, level.ToString("N0"));
            _nextLevelLabel.text = nextLevel;
            
            _fragmentsLabel.text = $"{requiredTokens}/{requiredTokens}"; 
            _levelProgress.value = progress;
            _newArea.gameObject.SetActive(isNew);
            _descriptionLabel.text = _researchTemplate.GetDescriptionBonus(level);
        }
        
        /// <summary>
        /// Builds one level's step. The level labels are set when the step starts, then the bar
        /// tweens from startTokens to finalTokens. Only if finalTokens reaches
        /// TokensNeeded[startLevel] does a level-up callback follow, which plays the particles and
        /// switches either to targetLevel at 0 tokens against TokensNeeded[targetLevel] or, when
        /// targetLevel reaches max_level, to the max-level display.
        /// </summary>
        private Sequence AnimateLevelUp(bool isNew, int startTokens, int finalTokens, int startLevel, int targetLevel, float duration, Ease ease = Ease.Linear)
        {
            var sequence = DOTween.Sequence();
            
            string levelFormat = Language.Get("UI_PARKING_LEVEL", "UI");

            int requiredTokens = (int)_researchTemplate.TokensNeeded[startLevel];
            int currentTokens = startTokens;
            sequence.AppendCallback(() =>
            {
                _levelLabel.text = string.Format(levelFormat, startLevel);
                _nextLevelLabel.text = string.Format(levelFormat, targetLevel);
            });
            sequence.Append(AnimateProgressBar(startTokens, finalTokens, requiredTokens, duration, ease));
            
            if (finalTokens >= requiredTokens)
            {
                bool isAtMaxLevel = targetLevel >= _researchTemplate.max_level;
                string description = Language.Get(_researchTemplate.id + "_DESCRIPTION", "RESEARCHES");

                if (isAtMaxLevel)
                {
                    string nextLevel = Language.Get("UI_MAX_REACHED", "UI");
                    sequence.AppendCallback(() =>
                    {
                        DisplayMaxLevelData(isNew, targetLevel, requiredTokens);
                        _levelUpParticles.Play();
                    });
                }
                else
                {
                    requiredTokens = (int)_researchTemplate.TokensNeeded[targetLevel];

                    sequence.AppendCallback(() =>
                    {
                        DisplayData(isNew, targetLevel, 0, requiredTokens, targetLevel + 1);
                        _levelUpParticles.Play();
                    });
                }
            }
            
            return sequence;
        }

        /// <summary>
        /// Tweens a local float from startTokens to finalTokens. Each update floors it for the
        /// fragment text, so 9.7 shows as 9, and writes it as a fraction of requiredTokens to the
        /// slider.
        /// </summary>
        private Tween AnimateProgressBar(int startTokens, int finalTokens, int requiredTokens, float duration, Ease ease = Ease.Linear)
        {
            float tokens = startTokens;
            return DOTween.To(() => tokens, x =>
            {
                _fragmentsLabel.text = $"{Mathf.FloorToInt(x)}/{requiredTokens}"; 
                _levelProgress.value = x / requiredTokens;
            }, finalTokens, duration).SetEase(ease);
        }
        
        /// <summary>
        /// Header and footer slide out in opposite directions at the same time; the money area
        /// joins them only while it is marked visible.
        /// </summary>
        protected override Sequence HideAnimatedInternal(float duration = 0.2f)
        {
            var sequence = DOTween.Sequence();
            sequence.Append(UIAnimations.HideVerticalOut(_headerArea, duration, 100));
            sequence.Join(UIAnimations.HideVerticalOut(_footerArea, duration, -100));
            if (_isMoneyDataVisible)
            {
                sequence.Join(HideMoneyData(duration));
            }
            return sequence;
        }
        
        
        /// <summary>
        /// The visible flag is set as soon as the sequence is built, while the label text is
        /// written only when the sequence plays.
        /// </summary>
        public Sequence ShowMoneyData(double money, float duration = 0.5f)
        {
            _isMoneyDataVisible = true;
            var sequence = DOTween.Sequence();
            sequence.AppendCallback(()=>
            {
                _moneyLabel.text = "+" + money.ToShortUnitWithUnits();
            });
            sequence.Append(UIAnimations.ShowVerticalIn(_moneyArea, duration, 100));
            return sequence;
        }
        
        public Sequence HideMoneyData(float duration = 0.5f)
        {
            _isMoneyDataVisible = false;
            var sequence = DOTween.Sequence();
            sequence.Append(UIAnimations.HideVerticalOut(_moneyArea, duration, -100));
            return sequence;
        }

        /// <summary>
        /// Wires the button through a named method so the same delegate can be removed in
        /// UnSubscribeToEventsInternal.
        /// </summary>
        protected override void SubscribeToEventsInternal()
        {
            _backgroundButton.onClick.AddListener(OnBackgroundClicked);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _backgroundButton.onClick.RemoveListener(OnBackgroundClicked);
        }


        private void OnBackgroundClicked()
        {
            onBackgroundClicked?.Invoke();
        }

        /// <summary>
        /// Snapshot of a research's level and fragment counts, used as the starting point for
        /// display and animation; as a struct it is copied on assignment.
        /// </summary>
        private struct GachaState
        {
            public bool isNew;
            public bool isAtMaxLevel;
            public int level;
            public int currentTokens;
            public int requiredTokens;
            public float progress => (float)currentTokens / requiredTokens;
        }
    }
}
