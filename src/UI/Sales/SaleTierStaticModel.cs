/*
 * A tier's sale ids and its rotation_hours value, as plain data.
 */
namespace Zaltanix.IdleMarket.UI.Sales
{
    public class SaleTierStaticModel
    {
        public string id;
        public string[] sales;
        public int rotation_hours;
    }
}
