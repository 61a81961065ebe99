/*
 * Shows one sale offer's icon and remaining time, and hides itself when the sale has ended.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.IdleMarket.UI.Sales;
using zaltanix.coreserver.controllers;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Buttons
{
    public class SaleButton : MarketButton
    {
        [Inject] private UISystem _uiSystem;
        [Inject] private IAssetProvider _assetProvider;
        [Inject] private ServerTimeController _serverTimeController;
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _timeLeftLabel;

        private SaleDynamicModel _saleModel;
        private SaleInfoStaticModel _saleInfoModel;
        /// <summary>
        /// Stores both models and refreshes at once; both must be non-null for the icon to load.
        /// </summary>
        public void SetSale(SaleDynamicModel sale, SaleInfoStaticModel infoSale)
        {
            _saleModel = sale;
            _saleInfoModel = infoSale;
            RefreshData();
        }

        private void RefreshData()
        {
            if (_saleModel == null || _saleInfoModel == null) return;

            // The sprite name is "icon_offer_" plus the numeric popup color, so color 2 loads
            // "icon_offer_2".
            _icon.sprite = _assetProvider.ProvideResourceByName<Sprite>("icon_offer_" + _saleInfoModel.popup_color);
            RefreshTimer();
        }

        public void RefreshTimer()
        {
            if (_saleModel == null) return;
            // Remaining time is end time minus server time: end 1000 and server 940 leave 60.
            var timeLeft = _saleModel.end_time - _serverTimeController.GetServerTimestamp();
            // Hides the button once time runs out, but the label is still written.
            if (timeLeft <= 0) gameObject.SetActive(false);
            _timeLeftLabel.text = timeLeft.ToDateTime().ToLongTimeString();
        }
    }
}
