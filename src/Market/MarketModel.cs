using System.Collections.Generic;
using System.Linq;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Parking;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Quests;
using zaltanix.coreserver.controllers;

namespace Zaltanix.IdleMarket.Market
{
    /// <summary>
    /// Runtime state of the market: money, zones, queues, people and statistics. Built from a
    /// SaveModel by the SaveSystem and turned back into one when saving.
    /// </summary>
    public class MarketModel
    {
        public double money;
        /// <summary>
        /// Money earned but not yet handed to the player; added to the next offline result.
        /// </summary>
        public double moneyPending;
        public int evolution;
        /// <summary>
        /// Product of the evolution multipliers up to the current evolution; set by MarketSystem.Init.
        /// </summary>
        public double evolutionMultiplier = 1;
        public bool readyToEvolve;
        public int currentArena;
        public int customersServed;
        public double elapsedTime;
        public int shopsBuilded;
        public int InParkingCounter;
        public int finishVideoPowerUpTimestamp;
        public int finishMarketingTimestamp;
        public string lastMarketingId;
        public int videosWatchedForAdCampaign;

        public Dictionary<string, double> statistics = new Dictionary<string, double>();
        public CurrentQuestModel[] activeQuests = new CurrentQuestModel[0];

        /// <summary>
        /// Zones by id, in static data order.
        /// </summary>
        public Dictionary<string, GeneratorModel> zones = new Dictionary<string, GeneratorModel>();
        public Dictionary<string, GeneratorControllerBase> generatorControllers = new Dictionary<string, GeneratorControllerBase>();
        public Dictionary<int, PeopleModel> people = new Dictionary<int, PeopleModel>();
        public List<int> queueCheckout = new List<int>();
        public List<int> queueNextZone = new List<int>();

        private readonly List<GeneratorModel> _shops = new List<GeneratorModel>();

        public PremiumResearchRuntimeModel Research { get; }
        private readonly ServerTimeController _clock;
        private readonly double _videoMultiplier;

        public MarketModel(PremiumResearchRuntimeModel research, ServerTimeController clock, double videoMultiplier)
        {
            Research = research;
            _clock = clock;
            _videoMultiplier = videoMultiplier;
        }

        public GeneratorModel parkingModel
        {
            get
            {
                zones.TryGetValue("PARKING", out var parking);
                return parking;
            }
        }

        public ParkingController parkingController
        {
            get
            {
                generatorControllers.TryGetValue("PARKING", out var controller);
                return controller as ParkingController;
            }
        }

        /// <summary>
        /// Number of checkout zones.
        /// </summary>
        public int MaxCashiers
        {
            get
            {
                int count = 0;
                foreach (var zone in zones.Values)
                {
                    if (zone.isCheckout) count++;
                }

                return count;
            }
        }

        /// <summary>
        /// True while the video power-up has not run out.
        /// </summary>
        public bool IsVideoPowerUpActive => finishVideoPowerUpTimestamp > _clock.GetServerTimestamp();

        /// <summary>
        /// Multiplier on all money earned: evolution (with its research), profits research and the
        /// video power-up.
        /// </summary>
        public double GetEarningsMultiplier(bool video)
        {
            return evolutionMultiplier * Research.evolutionMultiplier * Research.profitsMultiplier
                   * (video ? _videoMultiplier : 1);
        }

        /// <summary>
        /// Estimated money per second: tickets at the built checkouts plus each built shop's rides
        /// (shops without a controller yet count nothing).
        /// </summary>
        public double TotalProductionPerSecond
        {
            get
            {
                double total = 0;
                foreach (var zone in zones.Values)
                {
                    if (!zone.IsBuilt)
                    {
                        continue;
                    }

                    if (zone.isCheckout)
                    {
                        total += zone.GetCurrentProduction() / 60.0 * zone.GetTicketCost(shopsBuilded);
                    }
                    else if (zone.isShop && generatorControllers.TryGetValue(zone.id, out var controller) && controller != null)
                    {
                        var rideDuration = controller.GetRideDuration(false);
                        if (rideDuration > 0)
                        {
                            total += controller.GetClientsCapacity() * zone.GetCurrentProduction() / rideDuration;
                        }
                    }
                }

                return total;
            }
        }

        public double TotalProductionPerMinute => TotalProductionPerSecond * 60.0;

        /// <summary>
        /// Lists the shops in arena order and recounts the built ones.
        /// </summary>
        public void CreateShopsCache()
        {
            _shops.Clear();
            // OrderBy is stable: shops of the same arena keep their static order.
            _shops.AddRange(zones.Values.Where(zone => zone.isShop).OrderBy(zone => zone.arena));
            shopsBuilded = _shops.Count(shop => shop.IsBuilt);
        }

        /// <summary>
        /// The shop before the given one in arena order, built or not; null for the first shop or
        /// for a zone that is not a shop.
        /// </summary>
        public GeneratorModel FindPreviousBuiltSellingPoint(GeneratorModel shop)
        {
            int index = _shops.IndexOf(shop);
            return index > 0 ? _shops[index - 1] : null;
        }
    }
}
