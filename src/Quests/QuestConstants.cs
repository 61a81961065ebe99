/*
 * Names the market quest group, the money resource id and the statistic keys that quests track;
 * each per-zone key is a prefix plus the zone name.
 */
namespace Zaltanix.IdleMarket.Quests
{
    public class QuestConstants
    {
        public const string GAME_QUEST_GROUP = "MARKET_QUESTS";
        public const string MONEY_RESOURCE = "gold";
        public const string BUILD_PREFIX = "BUILD_";
        public const string REACHLEVEL_PREFIX = "REACHLEVEL_";
        public const string REACHPARKING_LEVEL = "REACHPARKING_LEVEL";
        public const string ATTENDED_CUSTOMERS_PREFIX = "ATTENDEDCUSTOMERS_";
        public const string TRUCKS_COLLECTED = "TRUCKS_COLLECTED";
        public const string REACH_EVOLUTION = "REACH_EVOLUTION";
        public const string REACH_MONEY = "REACH_MONEY";

        public const string BUILD_CABIN_PREFIX = "BUILD_CABIN_";

        /// <summary>
        /// Joins prefix and zone with no separator: zone "A" gives "BUILD_A".
        /// </summary>
        public static string GetBuildStatistic(string zone)
        {
            return BUILD_PREFIX + zone;
        }

        /// <summary>
        /// Returns the level-reached key for a zone, for example "REACHLEVEL_A" for zone "A".
        /// </summary>
        public static string GetReachLevelStatistic(string zone)
        {
            return REACHLEVEL_PREFIX + zone;
        }

        public static string GetAttendedCustomerStatistic(string zone)
        {
            return ATTENDED_CUSTOMERS_PREFIX + zone;
        }

        public static string GetBuildCabinStatistic(string zone)
        {
            return BUILD_CABIN_PREFIX + zone;
        }
    }
}
