namespace Zaltanix.IdleMarket.Generators
{
    /// <summary>
    /// Static data of one zone (shop, checkout, parking or toilet) as read from market.json. Prices
    /// grow geometrically per level; production grows linearly per level.
    /// </summary>
    public class GeneratorStaticModel
    {
        public string id;
        /// <summary>
        /// Template shared by similar zones; empty means the id.
        /// </summary>
        public string template;
        /// <summary>
        /// "shop", "checkout", "parking" or "toilet".
        /// </summary>
        public string type;
        /// <summary>
        /// Pool prefab name of the zone's controller.
        /// </summary>
        public string controller;
        public int arena;
        /// <summary>
        /// Market evolution needed before the zone can be used.
        /// </summary>
        public int evolution;
        /// <summary>
        /// Zone that must be built first, or "none".
        /// </summary>
        public string requirement = "none";
        public int initial_level;
        public int max_level = 1;

        /// <summary>
        /// Price of level 0 to 1 (the build); each level multiplies it by cost_growth.
        /// </summary>
        public double cost;
        public double cost_growth = 1;
        public double employee_cost;
        public double employee_growth = 1;
        public int initial_employees = 1;

        /// <summary>
        /// Shops and toilets: money per client. Checkouts: seconds per client. Parking: clients per
        /// minute. Each level after the first adds production_growth times it.
        /// </summary>
        public double production;
        public double production_growth;

        /// <summary>
        /// Checkouts: ticket paid per client, plus ticket_growth times it per shop built.
        /// </summary>
        public double ticket;
        public double ticket_growth;

        public double research_cost;
        public double research_growth = 1;
        public int max_research_level;
        /// <summary>
        /// Animation speed added per research level.
        /// </summary>
        public double research_speed;

        public double cameras_price;
        public double security_price;
        public int max_queue = 4;
        /// <summary>
        /// Levels at which the next queue layout of the prefab is shown.
        /// </summary>
        public int[] queue_levels = new int[0];
        /// <summary>
        /// Rating points for the top rating, by evolution.
        /// </summary>
        public int[] points_for_max_rating = new int[0];

        /// <summary>
        /// Prefab under Resources/ThemePark is prefab + "_" + the index of the last reached level in
        /// prefab_levels.
        /// </summary>
        public string prefab;
        public int[] prefab_levels = new int[0];

        public GeneratorProductStaticModel[] products = new GeneratorProductStaticModel[0];
    }

    /// <summary>
    /// A product a shop sells from a given level on, with its earnings multiplier.
    /// </summary>
    public class GeneratorProductStaticModel
    {
        public int level;
        public float multiplier = 1;
        public string icon;
    }
}
