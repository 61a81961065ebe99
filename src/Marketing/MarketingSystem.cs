namespace Zaltanix.IdleMarket.Marketing
{
    /// <summary>
    /// Marketing campaigns of the market, exposed by GameplaySystem. The campaign state itself
    /// (finishMarketingTimestamp, lastMarketingId) lives in the market model.
    /// </summary>
    public class MarketingSystem
    {
    }
}
