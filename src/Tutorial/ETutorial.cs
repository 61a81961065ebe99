namespace Zaltanix.IdleMarket.Tutorial
{
    /// <summary>
    /// The tutorials in chain order: one can start only once every earlier one is completed.
    /// </summary>
    public enum ETutorial
    {
        Basic,
        UpgradeShop,
        UpgradeParking,
        MarketingCampaign,
        UpgradeCheckout,
        MoneyVans,
        BuildBackery,
        Evolution,
        FinishEvolution
    }
}
