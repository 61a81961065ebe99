// Stand-in for Zaltanix.Core.Game.Base.Model.Sales: a sale the player can see.
namespace Zaltanix.Core.Game.Base.Model.Sales
{
    /// <summary>
    /// A running sale; it ends at end_time (server timestamp, seconds).
    /// </summary>
    public class SaleDynamicModel
    {
        public int end_time;
    }
}
