using System;

namespace Zaltanix.IdleMarket.Parking.MoneyVans
{
    /// <summary>
    /// Static data of a money van or VIP template. The per-tier arrays are indexed by the tier
    /// drawn from probabilities (weights out of 100); amounts are multipliers of the market's
    /// production per second, delays are seconds.
    /// </summary>
    [Serializable]
    public class MoneyVanStaticModel
    {
        public string id;
        public float cashProbability;
        public float initialSpawnDelay;
        public float[] probabilities = new float[0];
        public float[] minAmount = new float[0];
        public float[] maxAmount = new float[0];
        public float[] minSpawnDelay = new float[0];
        public float[] maxSpawnDelay = new float[0];
    }
}
