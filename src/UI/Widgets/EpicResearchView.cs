/*
 * Shows a premium research's title, type, description and illustration, all taken from its static
 * model, with an optional gained amount.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using Zaltanix.IdleMarket.PremiumResearch;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class EpicResearchView : MonoBehaviour
    {
        [Inject] private IAssetProvider _assetProvider;

        [SerializeField] private TextMeshProUGUI _amountLabel;
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _typeLabel;
        [SerializeField] private TextMeshProUGUI _descLabel;

        public void RefreshData(PremiumResearchStaticModel staticModel, int amount)
        {
            // The amount label is set even for a null model, because the inner overload only
            // returns early.
            RefreshData(staticModel);
            _amountLabel.text = "+" + amount;
        }

        public void RefreshData(PremiumResearchStaticModel staticModel)
        {
            if (staticModel == null)
            {
                return;
            }

            // The upper-cased id is the localization key for the title, and the same key with
            // _TYPE appended gives the type text.
            var gameId = staticModel.id.ToUpper();
            _titleLabel.text = Language.Get(gameId, "RESEARCHES");
            _typeLabel.text = Language.Get(gameId + "_TYPE", "RESEARCHES");
            var desc = Language.Get(staticModel.type.ToString() + "_DESC", "RESEARCHES");
            var shopName = "";
            // A shop of "none" leaves the shop name empty, so the description's second placeholder
            // prints nothing.
            if (staticModel.shop != "none")
            {
                shopName = Language.Get(staticModel.shop, "SHOPS").ToLower();
            }

            // The per-level bonus is multiplied by 100 for display, so 0.05 becomes 5 in the first
            // placeholder.
            _descLabel.text = string.Format(desc, staticModel.bonus_per_level * 100, shopName);
            _icon.sprite = _assetProvider.ProvideResourceByName<Sprite>("ThemePark/Illustrations/" + staticModel.icon);
        }
    }
}
