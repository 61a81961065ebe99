/*
 * Holds the market's lasting state as plain fields so it can be written as JSON, and converts it
 * in three ways: a new player's model built from the static configuration, a snapshot taken from a
 * running MarketModel, and a MarketModel rebuilt from this save. Zones are matched to the static
 * generator list by id, so the list order in the save does not matter.
 */
using System.Collections.Generic;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Quests;
using zaltanix.coreserver.controllers;

namespace Zaltanix.IdleMarket.Saves
{
    /// <summary>
    /// What is written to the local and server saves: the market's lasting state, one
    /// GeneratorSaveModel per zone.
    /// </summary>
    public class SaveModel
    {
        /// <summary>
        /// Server time of the save; production from then on is owed when the game comes back.
        /// </summary>
        public int timestamp;
        /// <summary>
        /// SaveSystem clears this on the running market once offline production has been paid.
        /// </summary>
        public double money;
        public double moneyPending;
        public int evolution;
        public int currentArena;
        public int customersServed;
        public double elapsedTime;
        public int finishVideoPowerUpTimestamp;
        public int finishMarketingTimestamp;
        public string lastMarketingId;
        public int videosWatchedForAdCampaign;
        /// <summary>
        /// A save read from JSON can still carry null here; CreateMarketModel then uses an empty
        /// dictionary.
        /// </summary>
        public Dictionary<string, double> statistics = new Dictionary<string, double>();
        /// <summary>
        /// One entry per quest slot; a fresh or missing array gets its length from questSlots.
        /// </summary>
        public CurrentQuestModel[] activeQuests;
        /// <summary>
        /// Entries whose id is not in the static generators are skipped when the market is rebuilt.
        /// </summary>
        public List<GeneratorSaveModel> generators = new List<GeneratorSaveModel>();

        /// <summary>
        /// A new player's market: the starting money and every zone at its initial level.
        /// </summary>
        public static SaveModel CreateInitialModel(MarketGameStaticModel staticModel)
        {
            var saveModel = new SaveModel
            {
                money = staticModel.Configuration.initialMoney,
                activeQuests = new CurrentQuestModel[staticModel.Configuration.questSlots]
            };

            foreach (var generator in staticModel.Generators)
            {
                saveModel.generators.Add(CreateInitialGenerator(generator));
            }

            return saveModel;
        }

        /// <summary>
        /// The template falls back to the zone's own id when none is set.
        /// </summary>
        private static GeneratorSaveModel CreateInitialGenerator(GeneratorStaticModel generator)
        {
            return new GeneratorSaveModel
            {
                id = generator.id,
                templateId = string.IsNullOrEmpty(generator.template) ? generator.id : generator.template,
                level = generator.initial_level,
                maxPeopleInQueue = generator.max_queue
            };
        }

        public static SaveModel FromMarketModel(MarketModel market)
        {
            // Statistics go into a new dictionary, so later changes on the running market do not
            // alter this snapshot.
            var saveModel = new SaveModel
            {
                money = market.money, moneyPending = market.moneyPending, evolution = market.evolution,
                currentArena = market.currentArena, customersServed = market.customersServed,
                elapsedTime = market.elapsedTime,
                finishVideoPowerUpTimestamp = market.finishVideoPowerUpTimestamp,
                finishMarketingTimestamp = market.finishMarketingTimestamp,
                lastMarketingId = market.lastMarketingId,
                videosWatchedForAdCampaign = market.videosWatchedForAdCampaign,
                statistics = new Dictionary<string, double>(market.statistics),
                activeQuests = market.activeQuests
            };

            // Dictionary order is not guaranteed, which is fine because loading looks zones up by
            // id.
            foreach (var zone in market.zones.Values)
            {
                saveModel.generators.Add(zone.ToSaveModel());
            }

            return saveModel;
        }

        /// <summary>
        /// Builds the runtime market. Zones follow the static data: saved ones keep their progress,
        /// zones missing from the save start at their initial level. Each zone gets its own bit.
        /// </summary>
        public MarketModel CreateMarketModel(MarketGameStaticModel staticModel, PremiumResearchRuntimeModel research,
            ServerTimeController clock)
        {
            var market = new MarketModel(research, clock, staticModel.Configuration.videoMultiplier)
            {
                money = money, moneyPending = moneyPending, evolution = evolution, currentArena = currentArena,
                customersServed = customersServed, elapsedTime = elapsedTime,
                finishVideoPowerUpTimestamp = finishVideoPowerUpTimestamp,
                finishMarketingTimestamp = finishMarketingTimestamp, lastMarketingId = lastMarketingId,
                videosWatchedForAdCampaign = videosWatchedForAdCampaign,
                statistics = new Dictionary<string, double>(statistics ?? new Dictionary<string, double>()),
                activeQuests = activeQuests ?? new CurrentQuestModel[staticModel.Configuration.questSlots]
            };

            // Each static generator gets one power of two by its position in the static list: 1,
            // 2, 4, 8 and so on. The 32nd gets the sign bit, and every later one gets 0.
            int bit = 1;
            foreach (var generator in staticModel.Generators)
            {
                // Find returns the first saved entry with a matching id; a zone with no saved
                // entry starts at its initial level.
                var saved = generators?.Find(zone => zone.id == generator.id) ?? CreateInitialGenerator(generator);
                // If two static generators share an id, the later one replaces the earlier, but
                // the bit still advances.
                market.zones[generator.id] = new GeneratorModel(generator, saved, market) { bitId = bit };
                bit <<= 1;
            }

            return market;
        }
    }
}
