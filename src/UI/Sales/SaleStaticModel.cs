/*
 * Plain data for one sale: identifier, in-app product, start and end dates.
 */
using System;

namespace Zaltanix.IdleMarket.UI.Sales
{
    public class SaleStaticModel
    {
        public string id;
        public string in_app;
        public DateTime date_start;
        public DateTime date_end;
        public string sale_description;
    }
}
