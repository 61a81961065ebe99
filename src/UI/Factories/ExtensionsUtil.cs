using Zaltanix.IdleMarket.Utils;

namespace Zaltanix.IdleMarket.UI.Factories
{
    /// <summary>
    /// Number formatting for UI labels.
    /// </summary>
    public static class ExtensionsUtil
    {
        /// <summary>
        /// Short form with its unit, as shown on prices.
        /// </summary>
        public static string ToShortUnitWithUnits(double value)
        {
            return value.ToShortUnitWithUnits();
        }
    }
}
