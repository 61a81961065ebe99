using System;

namespace Zaltanix.IdleMarket.PremiumResearch
{
    /// <summary>
    /// One premium research from market.json; its applicator (chosen by type) turns level times
    /// bonus_per_level into a runtime multiplier.
    /// </summary>
    public class PremiumResearchStaticModel
    {
        public enum eResearchType
        {
            FAMILY_MULT,
            CLIENTS_SPEED,
            SHOP_SPEED_MULT,
            CASHIER_SPEED_MULT,
            SALARY_COST_MULT,
            CASHIER_COST_MULT,
            EVOLUTION_MULT,
            MAX_VIDEO_POWER_UP,
            VIDEO_POWER_UP,
            SHOP_COST_MULT,
            VIP_REWARD_BONUS_MULT,
            GENERAL_MANAGER,
            QUALITY_SEAL,
            SHOP_EARNING_MULT,
            EMPLOYEE_COST_MULT,
            EVOLUTION_COST_MULT,
            PROFITS_MULT,
            MONEY_VAN_MULT,
            OFFLINE_DURATION
        }

        public string id;
        public eResearchType type;
        /// <summary>
        /// Rarity, 0 (common) and up.
        /// </summary>
        public int tier;
        public int max_level;
        public float bonus_per_level;
        /// <summary>
        /// Tokens needed to leave each level, indexed by the current level.
        /// </summary>
        public double[] TokensNeeded = new double[0];
        /// <summary>
        /// Shop the research applies to, or "none".
        /// </summary>
        public string shop = "none";
        public string icon;
        public string bonus_icon;

        /// <summary>
        /// The bonus at a level as text: seconds for the video power-ups, nothing for the
        /// unlock-only researches, otherwise a percentage. Level 4 at 0.05 gives "+20%".
        /// </summary>
        public string GetBonusValue(int level, bool withSign)
        {
            string sign = withSign ? "+" : "";
            switch (type)
            {
                case eResearchType.GENERAL_MANAGER:
                case eResearchType.QUALITY_SEAL:
                    return "";
                case eResearchType.VIDEO_POWER_UP:
                case eResearchType.MAX_VIDEO_POWER_UP:
                    return sign + (int)Math.Floor(level * bonus_per_level) + "s";
                default:
                    return sign + Math.Round(level * bonus_per_level * 100) + "%";
            }
        }

        public string GetDescriptionBonus(int level)
        {
            return GetBonusValue(level, true);
        }
    }
}
