/*
 * Shows one research tier with its color, a tier icon, an optional title and an "x" amount.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class EpicResearchTypeWidget : MonoBehaviour
    {
        [Inject] private IAssetProvider _assetProvider;
        [Inject] private IColorLibrary _colorLibrary;
        
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _amountLabel;
        [SerializeField] private Image _separator;
        [SerializeField] private Image _icon;

        public void SetValues(int tier, int amount)
        {
            var color = _colorLibrary.GetAssociatedColor("premium_research_widget_tier_" + tier);
            // Icon names count tiers from 1, while the color and text keys count from 0, so tier 0
            // loads icon_figure_tier_1.
            _icon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_figure_tier_" + (tier + 1));
            if(_separator != null)
                _separator.color = color;
            
            // The title is colored and localized only when a separator is assigned; otherwise it
            // keeps its current text and color.
            if (_separator != null)
            {
                _titleLabel.color = color;
                _titleLabel.text = Language.Get("UI_PREMIUM_RESEARCH_TIER_" + tier, "UI");
            }

            // An amount of 3 shows as x3.
            _amountLabel.text = "x" + amount;
        }
    }
}
