using TMPro;
using UnityEngine;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Utils;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Buttons
{
    /// <summary>
    /// Button showing a price; it is interactable only while the player's money covers it.
    /// </summary>
    public class ButtonPriceReactive : MarketButton
    {
        [SerializeField] private TextMeshProUGUI _priceLabel;

        [Inject] private MarketSystem _marketSystem;

        /// <summary>
        /// Takes effect on the next Refresh.
        /// </summary>
        public double requiredPrice;

        public void Refresh()
        {
            _priceLabel.text = requiredPrice.ToShortUnitWithUnits();
            interactable = _marketSystem.GetMoney() >= requiredPrice;
        }
    }
}
