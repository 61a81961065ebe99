using UnityEngine;

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Explains the buy quantities; shown once. Whether it has been shown is kept on the device.
    /// </summary>
    public class QuantitiesPopup : MarketPopup
    {
        private const string SHOWN_KEY = "QuantitiesPopupShown";

        public bool HasBeenShownBefore
        {
            get { return PlayerPrefs.GetInt(SHOWN_KEY, 0) == 1; }
            set { PlayerPrefs.SetInt(SHOWN_KEY, value ? 1 : 0); }
        }
    }
}
