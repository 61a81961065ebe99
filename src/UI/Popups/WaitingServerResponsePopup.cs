namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Shown while a server request is pending; only the code that made the request closes it.
    /// </summary>
    public class WaitingServerResponsePopup : MarketPopup
    {
        public override bool CanBeClosedManually => false;
    }
}
