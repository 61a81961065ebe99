/*
 * Holds the dynamic state of each research (template, level, tokens) and a backup that snapshots
 * all of the local player's researches as separate copies keyed by templateId, which Get reads
 * later.
 */
using System.Collections.Generic;
using Zaltanix.IdleMarket.Model;
using Zenject;

namespace Zaltanix.IdleMarket.PremiumResearch
{
    public class PremiumResearchDynamicModel
    {
        public string templateId;
        public int level;
        public int tokens;
    }
    
    public class PremiumResearchesBackup
    {
        private MarketGameDynamicModel _dynamicModel;
        private readonly Dictionary<string, PremiumResearchDynamicModel> _researches;

        public PremiumResearchesBackup(
            [Inject(Id = "localplayer")] MarketGameDynamicModel dynamicModel)
        {
            _dynamicModel = dynamicModel;
            _researches = new Dictionary<string, PremiumResearchDynamicModel>();
        }

        public PremiumResearchDynamicModel Get(string id)
        {
            // Returns null when the id was not in the last snapshot, including before the first
            // TakeSnapshot.
            _researches.TryGetValue(id, out var research);
            return research;
        }

        public void TakeSnapshot()
        {
            // Clearing first keeps only the latest snapshot, and Add throws if two researches
            // share a templateId.
            _researches.Clear();

            foreach (var research in _dynamicModel.premiumResearches.Values)
            {
                var researchClone = Copy(research);
                _researches.Add(researchClone.templateId, researchClone);
            }
        }

        /// <summary>
        /// Builds a new object for each research, so later changes to the live models do not alter
        /// the snapshot.
        /// </summary>
        private PremiumResearchDynamicModel Copy(PremiumResearchDynamicModel research)
        {
            return new PremiumResearchDynamicModel()
            {
                level = research.level,
                tokens = research.tokens,
                templateId = research.templateId
            };
        }
    }
}
