namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Frequently asked questions; its content is static, closed by its close button.
    /// </summary>
    public class FAQPopup : MarketPopup
    {
    }
}
