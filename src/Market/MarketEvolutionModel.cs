namespace Zaltanix.IdleMarket.Market
{
    /// <summary>
    /// One market evolution level from market.json.
    /// </summary>
    public class MarketEvolutionModel
    {
        /// <summary>
        /// The evolution index.
        /// </summary>
        public int id;
        public double price;
        /// <summary>
        /// Earnings multiplier this level adds; the market multiplies those of every level reached.
        /// </summary>
        public double multiplier = 1;
        /// <summary>
        /// Decoration scene loaded additively for this level.
        /// </summary>
        public string scene;
    }
}
