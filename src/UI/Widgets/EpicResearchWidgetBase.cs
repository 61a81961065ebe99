/*
 * Holds the state and display logic shared by research widgets: the static model of a research
 * template and, when the local player owns it, the matching dynamic model. SetResearch resolves
 * both from an id, and RefreshModels resolves them again after player data changes. RefreshVisuals
 * applies owned or unowned colors and then calls RefreshData, which subclasses extend to fill
 * their own labels. A research must be set first; until then, both refreshes return early.
 */
using System;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class EpicResearchWidgetBase : MonoBehaviour
    {
        [Inject] protected IColorLibrary _colorLibrary;
        [Inject] protected IAssetProvider _assetProvider;
        [Inject] protected MarketGameStaticModel _marketGameStaticModel;
        [Inject(Id = "localplayer")] protected MarketGameDynamicModel _marketGameDynamicModel;
        [Inject] protected Market.MarketSystem _marketSystem;

        [SerializeField] protected Image _levelCircle;
        [SerializeField] protected TextMeshProUGUI _levelValueLabel;
        [SerializeField] protected TextMeshProUGUI _progressLabel;
        [SerializeField] protected TextMeshProUGUI _titleLabel;
        [SerializeField] protected TextMeshProUGUI _bonusLabel;
        [SerializeField] protected Image _bonusIcon;
        [SerializeField] protected Slider _slider;
        
        protected PremiumResearchStaticModel _staticModel;
        protected PremiumResearchDynamicModel _dynamicModel;

        public void SetResearch(string id)
        {
            // The id is first looked up among the player's researches. An owned entry supplies its
            // own templateId for the static lookup; otherwise the id itself is taken as the
            // template id.
            if (_marketGameDynamicModel.premiumResearches.ContainsKey(id))
            {
                _dynamicModel = _marketGameDynamicModel.premiumResearches[id];
                SetStaticModel(_dynamicModel.templateId);
            }
            else
            {
                _dynamicModel = null;
                SetStaticModel(id);
            }
        }

        public void RefreshModels()
        {
            if (_staticModel == null)
            {
                return;
            }
            
            // Looking up again by the static model's id lets a research gained since the last call
            // pick up its dynamic model.
            SetResearch(_staticModel.id);
        }

        public virtual void RefreshVisuals()
        {
            if (_staticModel == null)
            {
                return;
            }

            // No dynamic model means the player has no progress on this research, so it gets the
            // not-purchased colors.
            if (_dynamicModel == null)
            {
                SetColorsAsNotPurchased();
            }
            else
            {
                SetColorsAsPurchased();
            }

            RefreshData();
        }
        
        private void SetStaticModel(string templateID)
        {
            _staticModel = _marketGameStaticModel.GetResearch(templateID);
            // For a missing template the error is logged and _staticModel stays null, so later
            // refreshes return early.
            if (_staticModel == null)
            {
                Debug.LogError("Static research doesn't exist: " + templateID);
                return;
            }
        }

        protected virtual void RefreshData()
        {
            if (_staticModel == null)
            {
                return;
            }

            if (_dynamicModel == null)
            {
                // An unowned research shows progress toward the first level: an empty slider, 0 of
                // TokensNeeded[0], level 0 and the locked circle color.
                _slider.value = 0;
                double tokensNeeded = _staticModel.TokensNeeded[0];
                _progressLabel.text =  "0/" + tokensNeeded;
                _levelValueLabel.text = "0";
                _levelCircle.color = _colorLibrary.GetAssociatedColor("LockedLevelCircleCollection");
            }
            else
            {
                int tokens = _dynamicModel.tokens;

                // The level is clamped into TokensNeeded, so a level past the table uses the last
                // threshold. With 3 tokens out of 10 needed, the slider reads 0.3 and the label
                // 3/10.
                int level = Mathf.Clamp(_dynamicModel.level, 0, _staticModel.TokensNeeded.Length - 1);
                double tokensNeeded = _staticModel.TokensNeeded[level];
                _slider.value =  tokens / (float)tokensNeeded;
            
                _progressLabel.text = tokens + "/" + (int)tokensNeeded;
                // The level label shows the unclamped level, unlike the threshold lookup above.
                _levelValueLabel.text = _dynamicModel.level.ToString();
                _levelCircle.color = _colorLibrary.GetAssociatedColor("UnlockedLevelCircleCollection");
            }
            
            var gameId = _staticModel.id.ToUpper();
            _titleLabel.text = Language.Get(gameId, "RESEARCHES");
            var desc = Language.Get(_staticModel.type.ToString() + "_DESC", "RESEARCHES");
            var shopName = "";
            if (_staticModel.shop != "none")
            {
                shopName = Language.Get(_staticModel.shop, "SHOPS").ToLower();
            }
            
            _bonusIcon.sprite = _assetProvider.ProvideResourceByName<Sprite>(_staticModel.bonus_icon);
        }

        protected virtual void SetColorsAsNotPurchased()
        {
            // Subclasses override these two methods to recolor their own parts and call base, so
            // the bonus label still changes.
            _bonusLabel.color = _colorLibrary.GetAssociatedColor("EpicResearchWidgetBonusColorNotPurchased");
        }

        protected virtual void SetColorsAsPurchased()
        {
            _bonusLabel.color = _colorLibrary.GetAssociatedColor("EpicResearchWidgetBonusColorPurchased");
        }
    }
}
