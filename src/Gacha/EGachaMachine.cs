namespace Zaltanix.IdleMarket.Gacha
{
    /// <summary>
    /// Gacha machine model, in the order of the spin's visual_index (0 Regular, 1 Premium,
    /// 2 Legendary); the name also forms the machine's prefab path.
    /// </summary>
    public enum EGachaMachine
    {
        Regular,
        Premium,
        Legendary
    }
}
