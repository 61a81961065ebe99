// Stand-in for zaltanix.corebase: the game's static and dynamic data contracts and gacha spin data.
namespace zaltanix.corebase
{
    /// <summary>
    /// The game's static data.
    /// </summary>
    public interface IGameStaticModel
    {
        /// <summary>
        /// The game's configuration object; the game casts it to its own type.
        /// </summary>
        object GetConfiguration();

        inapp.InAppStaticModel GetInApp(string sku);
    }

    /// <summary>
    /// The player's game data; server replies carrying "dynamic" are populated into it.
    /// </summary>
    public interface IGameDynamicModel
    {
    }

    /// <summary>
    /// A gacha offer: its price in gems and how many figures of each rarity it gives.
    /// </summary>
    public class GachaSpinStaticModel
    {
        public string id;
        /// <summary>
        /// Price in gems.
        /// </summary>
        public int amount;
        /// <summary>
        /// Figures per rarity tier, index = tier.
        /// </summary>
        public int[] amount_by_rarity = new int[0];
        public int visual_index;
    }
}
