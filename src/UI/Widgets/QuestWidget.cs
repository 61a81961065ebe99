/*
 * Shows one quest as a row in a list. SetData stores the quest and wires _marketButton.
 * RefreshVisuals reads completion state, reward, title, description and progress from the quest
 * and QuestController. Show and Hide animate the row's LayoutElement size together with a
 * canvas-group fade. Initialize must run before Show or Hide, because it caches the layout element
 * and the full preferred size that Show restores and Hide collapses to zero height. Clicks reach
 * outside code only as the quest's Id through OnClaimCallback.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.Utils;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class QuestWidget : MonoBehaviour
    {
        #region PROPERTIES
        
        private const string QUEST_GROUP = "DEFAULT_QUEST";
        
        [SerializeField] private CanvasGroup _mainGroup;
        [SerializeField] private MarketButton _claimButton;
        [SerializeField] private TextMeshProUGUI _questTitle;
        [SerializeField] private TextMeshProUGUI _questDesc;
        [SerializeField] private TextMeshProUGUI _questProgressLabel;
        [SerializeField] private TextMeshProUGUI _questRewardLabel;
        [SerializeField] private Image _questCompletedIcon;
        [SerializeField] private Image _questRewardIcon;
        [SerializeField] private Slider _progressSlider;

        [SerializeField] private MarketButton _marketButton;
        
        private Quest _questModel;
        private QuestGroup _questGroup;
        
        [Inject] private IAssetProvider _assetProvider;
        [Inject] private QuestController _questController;

        private LayoutElement _layoutElement;
        private float _preferredHeight;
        private float _preferredWidth;

        /// <summary>
        /// Yields an empty string instead of null while no quest is set, so callers can compare ids
        /// without a null check.
        /// </summary>
        public string Id => _questModel == null ? string.Empty : _questModel.Id;

        /// <summary>
        /// Invoked with the quest's Id when _marketButton is clicked, but only when both this
        /// callback and a quest are set.
        /// </summary>
        public System.Action<string> OnClaimCallback;

        #endregion
        #region LIFE_CYCLE

        public void Initialize()
        {
            ///Initise references
            _layoutElement = GetComponent<LayoutElement>();
            // These cached values are the expanded size that Show animates back to. If Initialize
            // ran after Hide had collapsed the row, the cached height would be zero and Show would
            // not reopen it.
            _preferredHeight = _layoutElement.preferredHeight;
            _preferredWidth = _layoutElement.preferredWidth;
        }

        #endregion
        #region PUBLIC_METHODS

        public void SetData(Quest quest)
        {
            _questModel = quest;
            // Runs on every SetData, and SetListener clears old listeners first, so repeated calls
            // never stack click handlers.
            SetListener();
        }

        public void RefreshVisuals()
        {
            // Without a quest the row is not activated or changed.
            if (_questModel == null)
                return;
            
            gameObject.SetActive(true);

            bool questCompleted = _questController.IsQuestCompleted(_questModel);
            _claimButton.interactable = questCompleted;

            string spritename = questCompleted ? "icon_quest_completed" : "icon_quest_incompleted";
            _questCompletedIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>(spritename);
            
            // Only the first reward's id is checked. "gems" selects the premium icon, and any
            // other id selects the money icon.
            string sprite = _questModel.GetResourceRewardId(0) == "gems" ? "icon_premium" : "icon_money";
            _questRewardIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>(sprite);

            _questTitle.text = Language.Get(_questModel.Template.id, "QUEST");
            
            double value = _questModel.GetTargetValueDouble();
            string unit;
            // Values under one million use the no-decimals short form and larger ones use
            // ToShortUnit. The unit comes back separately and is joined with a space into the
            // localized description's first placeholder.
            string shortValue = value < 1000000 ? value.ToShortNoDecimalsUnit(out unit) : value.ToShortUnit(out unit);

            string desc = string.Format(Language.Get(_questModel.Template.description, "QUEST"), shortValue + " " + unit);

            _questDesc.text = desc;
            _questProgressLabel.text = _questModel.GetVisualProgress();
            _questRewardLabel.text = _questModel.GetResourceRewardAmount().ToDotSeparated();

            _progressSlider.value = _questModel.GetProgress();
        }

        public Sequence Show(float duration = 0.2f)
        {
            Sequence mainSequence = DOTween.Sequence();

            mainSequence.Append(_layoutElement.DOPreferredSize(new Vector2(_preferredWidth, _preferredHeight), duration));
            // The fade starts at 20% of the duration and lasts 80%, so both tweens end together;
            // with 0.2s the fade runs from 0.04s to 0.2s.
            mainSequence.Insert(duration * 0.2f, UIAnimations.ShowGroupFadeIn(_mainGroup, duration * 0.8f));

            return mainSequence;
        }
        
        public Sequence Hide(float duration = 0.2f)
        {
            Sequence mainSequence = DOTween.Sequence();

            mainSequence.Append(UIAnimations.HideGroupFadeOut(_mainGroup, duration));
            // This mirrors Show: the fade takes the full duration, and the height collapse starts
            // at 20% so both finish at the same moment.
            mainSequence.Insert(duration * 0.2f, _layoutElement.DOPreferredSize(new Vector2(_preferredWidth , 0f), duration * 0.8f));

            return mainSequence;
        }

        #endregion
        #region PRIVATE_METHODS

        private void SetListener()
        {
            _marketButton.onClick.RemoveAllListeners();
            _marketButton.onClick.AddListener(OnClaimButtonClicked);
        }

        private void OnClaimButtonClicked()
        {
            if(OnClaimCallback != null && _questModel != null)
                OnClaimCallback(_questModel.Id);
        }
        
        #endregion
    }
}
