using System.Collections.Generic;
using Newtonsoft.Json;
using Zaltanix.IdleMarket.PremiumResearch;
using zaltanix.corebase;
using zaltanix.coreserver.calls.quests;

namespace Zaltanix.IdleMarket.Model
{
    /// <summary>
    /// The player's server-side game data: premium researches and quests. Filled from the server's
    /// replies (their "dynamic" part) with JsonConvert.PopulateObject.
    /// </summary>
    public class MarketGameDynamicModel : IGameDynamicModel
    {
        /// <summary>
        /// Researches by template id.
        /// </summary>
        [JsonProperty("premium_researches")]
        public Dictionary<string, PremiumResearchDynamicModel> premiumResearches = new Dictionary<string, PremiumResearchDynamicModel>();

        /// <summary>
        /// The player's quests by quest id.
        /// </summary>
        [JsonProperty("quests")]
        public Dictionary<string, QuestDynamicModel> quests = new Dictionary<string, QuestDynamicModel>();

        /// <summary>
        /// Quest ids, copied so quests can be removed while iterating.
        /// </summary>
        public List<string> Quests => new List<string>(quests.Keys);

        /// <summary>
        /// Null when the player does not own the research.
        /// </summary>
        public PremiumResearchDynamicModel GetPremiumResearch(string templateId)
        {
            premiumResearches.TryGetValue(templateId, out var research);
            return research;
        }

        public QuestDynamicModel GetQuest(string id)
        {
            quests.TryGetValue(id, out var quest);
            return quest;
        }

        public void RemoveQuest(string id)
        {
            quests.Remove(id);
        }
    }
}
