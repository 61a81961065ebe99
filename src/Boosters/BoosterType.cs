namespace Zaltanix.IdleMarket.Boosters
{
    /// <summary>
    /// Bus brings extra clients on foot, Shops and Checkouts speed up those zones.
    /// </summary>
    public enum BoosterType
    {
        Bus,
        Shops,
        Checkouts
    }
}
