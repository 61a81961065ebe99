using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.PremiumResearch;
using zaltanix.corebase;
using zaltanix.coreserver.calls.quests;
using zaltanix.inapp;

namespace Zaltanix.IdleMarket.Model
{
    /// <summary>
    /// The game's static data, read once from Data/market.json next to the program.
    /// </summary>
    public class MarketGameStaticModel : IGameStaticModel
    {
        [JsonProperty("configuration")] public MarketConfigurationStaticModel Configuration;
        [JsonProperty("evolutions")] private List<MarketEvolutionModel> _evolutions = new List<MarketEvolutionModel>();
        /// <summary>
        /// Every zone of the market, in the order the market lists them.
        /// </summary>
        [JsonProperty("generators")] public List<GeneratorStaticModel> Generators = new List<GeneratorStaticModel>();
        [JsonProperty("researches")] private List<PremiumResearchStaticModel> _researches = new List<PremiumResearchStaticModel>();
        [JsonProperty("money_vans")] private List<MoneyVanStaticModel> _moneyVans = new List<MoneyVanStaticModel>();
        [JsonProperty("quests")] private List<QuestStaticModel> _quests = new List<QuestStaticModel>();
        [JsonProperty("in_apps")] private List<InAppStaticModel> _inApps = new List<InAppStaticModel>();
        /// <summary>
        /// The gacha spins the shop offers, in shop order.
        /// </summary>
        [JsonProperty("gacha_spins")] public List<GachaSpinStaticModel> GachaSpins = new List<GachaSpinStaticModel>();

        public MarketGameStaticModel()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Data", "market.json");
            JsonConvert.PopulateObject(File.ReadAllText(path), this);
        }

        public int EvolutionCounts => _evolutions.Count;

        /// <summary>
        /// Out-of-range levels are clamped to the first or last evolution.
        /// </summary>
        public MarketEvolutionModel GetMarketEvolutionFor(int evolution)
        {
            return _evolutions[Math.Clamp(evolution, 0, _evolutions.Count - 1)];
        }

        /// <summary>
        /// Number of shops usable at an evolution.
        /// </summary>
        public int GetMaxShopCount(int evolution)
        {
            return Generators.Count(generator => generator.type == "shop" && generator.evolution <= evolution);
        }

        public GeneratorStaticModel GetGeneratorStaticModel(string id) => Generators.Find(generator => generator.id == id);
        /// <summary>
        /// Every premium research, in the static data's order.
        /// </summary>
        public IReadOnlyList<PremiumResearchStaticModel> Researches => _researches;
        /// <summary>
        /// Every in-app item, in the static data's order.
        /// </summary>
        public IReadOnlyList<InAppStaticModel> InApps => _inApps;
        public PremiumResearchStaticModel GetResearch(string id) => _researches.Find(research => research.id == id);
        public MoneyVanStaticModel GetMoneyVan(string id) => _moneyVans.Find(van => van.id == id);
        public QuestStaticModel GetQuest(string templateId) => _quests.Find(quest => quest.id == templateId);
        public InAppStaticModel GetInApp(string sku) => _inApps.Find(inApp => inApp.sku == sku);

        public object GetConfiguration() => Configuration;
    }
}
