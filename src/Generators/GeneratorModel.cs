/*
 * Holds one zone's changing progress, loaded from a save model by the constructor and written back
 * by ToSaveModel. Every price, speed and production figure is worked out on each call from the
 * static data, the zone's own multipliers and the market model. The market's research and earnings
 * multipliers are read at call time, so results follow research or video power-up changes without
 * any refresh here. Prices grow geometrically and pass through RoundToMostSignificantFigures(3);
 * production grows linearly with level. Product and prefab choices pick the last threshold
 * reached, and employee models are created lazily up to the employee count.
 */
using System;
using System.Collections.Generic;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.Utils;

namespace Zaltanix.IdleMarket.Generators
{
    /// <summary>
    /// Runtime state of one zone: the saved progress plus the queues, with prices and production
    /// worked out from its static data, the market's evolution multiplier and premium research.
    /// </summary>
    public class GeneratorModel
    {
        public string id;
        public string templateId;
        public int level;
        public int maxPeopleInQueue;
        public int employeesBought;
        public int employeesGifted;
        public int camerasBought;
        public int securityBought;
        public int researchLevel;
        /// <summary>
        /// The constructor replaces this default with the saved value; it multiplies animation
        /// speed and divides checkout duration.
        /// </summary>
        public double speedMultiplier = 1;
        /// <summary>
        /// Scales every price from GetLevelUpPriceForLevel, including BuildCost.
        /// </summary>
        public double costMultiplier = 1;
        /// <summary>
        /// Used only in the shop and toilet branch of GetProduction; checkout and parking
        /// production ignore it.
        /// </summary>
        public double productionMultiplier = 1;

        /// <summary>
        /// Distinct bit of this zone in a client's visited-zones mask.
        /// </summary>
        public int bitId;

        public bool IsBoosted { get; set; }

        /// <summary>
        /// Runtime queues; ToSaveModel does not write them.
        /// </summary>
        public List<PeopleController> peopleQueue = new List<PeopleController>();
        public List<PeopleController> queueCheckout = new List<PeopleController>();

        /// <summary>
        /// Backing list for shopEmployees: the constructor fills it from saved times, and the
        /// getter only ever adds to it.
        /// </summary>
        private readonly List<EmployeeModel> _shopEmployees = new List<EmployeeModel>();
        private readonly GeneratorStaticModel _static;
        private readonly MarketModel _market;

        public GeneratorModel(GeneratorStaticModel staticModel, GeneratorSaveModel save, MarketModel market)
        {
            _static = staticModel;
            _market = market;
            id = staticModel.id;
            // A null or empty template falls back to the zone's own id.
            templateId = string.IsNullOrEmpty(staticModel.template) ? staticModel.id : staticModel.template;
            level = save.level;
            maxPeopleInQueue = save.maxPeopleInQueue;
            employeesBought = save.employeesBought;
            employeesGifted = save.employeesGifted;
            camerasBought = save.camerasBought;
            securityBought = save.securityBought;
            researchLevel = save.researchLevel;
            speedMultiplier = save.speedMultiplier;
            costMultiplier = save.costMultiplier;
            productionMultiplier = save.productionMultiplier;

            // A save without this array starts with no employee models; each saved time becomes
            // one model, and the shopEmployees getter later adds untimed models up to
            // TotalEmployees.
            if (save.employeesTimeLeft != null)
            {
                foreach (var timeLeft in save.employeesTimeLeft)
                {
                    _shopEmployees.Add(new EmployeeModel { timeToEndProduction = timeLeft });
                }
            }
        }

        public GeneratorSaveModel ToSaveModel()
        {
            // Reading the property rather than the field first tops the list up to TotalEmployees,
            // so every current employee, new ones included, gets an entry in the saved times.
            var employees = shopEmployees;
            var timeLeft = new float[employees.Count];
            for (int i = 0; i < timeLeft.Length; i++)
            {
                timeLeft[i] = employees[i].timeToEndProduction;
            }

            // productIndex is written from the current level, but the constructor never reads it
            // back; it is derived again from level.
            return new GeneratorSaveModel
            {
                id = id, templateId = templateId, level = level, productIndex = ProductIndex,
                maxPeopleInQueue = maxPeopleInQueue, employeesBought = employeesBought,
                employeesGifted = employeesGifted, camerasBought = camerasBought,
                securityBought = securityBought, researchLevel = researchLevel,
                speedMultiplier = speedMultiplier, costMultiplier = costMultiplier,
                productionMultiplier = productionMultiplier, employeesTimeLeft = timeLeft
            };
        }

        public string controller => _static.controller;
        public int arena => _static.arena;
        public bool isShop => _static.type == "shop";
        public bool isCheckout => _static.type == "checkout";
        public bool isToilet => _static.type == "toilet";
        /// <summary>
        /// Level 0 means only the build price, GetLevelUpPriceForLevel(0), is on offer.
        /// </summary>
        public bool IsBuilt => level > 0;
        public int MinEvolutionNeeded => _static.evolution;
        public int MaxLevel => _static.max_level;
        public int MaxResearchLevel => _static.max_research_level;
        public int MaxQueue => maxPeopleInQueue;
        public int ShopQueueMaxLenght => maxPeopleInQueue;

        /// <summary>
        /// Employees working the zone: the initial ones once built, plus bought and gifted ones.
        /// </summary>
        public int TotalEmployees => IsBuilt ? _static.initial_employees + employeesBought + employeesGifted : 0;

        /// <summary>
        /// One model per employee, grown to TotalEmployees on access.
        /// </summary>
        public List<EmployeeModel> shopEmployees
        {
            get
            {
                // The list only grows; if TotalEmployees falls, for example to 0 at level 0, the
                // existing models stay.
                while (_shopEmployees.Count < TotalEmployees)
                {
                    _shopEmployees.Add(new EmployeeModel());
                }

                return _shopEmployees;
            }
        }

        public double BuildCost => GetLevelUpPriceForLevel(0);

        /// <summary>
        /// Price of going from level to level + 1, cut by the shop-cost research (or the
        /// cashier-cost research for checkouts).
        /// </summary>
        public double GetLevelUpPriceForLevel(int fromLevel)
        {
            // Checkouts use the cashier research; every other type looks up its multiplier by zone
            // id.
            double research = isCheckout
                ? _market.Research.cashierCostMultiplier
                : _market.Research.GetCostMultiplier(id);
            // For example, cost 100, cost_growth 1.15, fromLevel 2 and all multipliers 1 give
            // 132.25 before rounding.
            return (_static.cost * Math.Pow(_static.cost_growth, fromLevel) * costMultiplier * research)
                .RoundToMostSignificantFigures(3);
        }

        /// <summary>
        /// Price of the next employee; for PARKING this is the price of its next level.
        /// </summary>
        public double GetCostNextEmployee()
        {
            // The growth exponent counts only bought employees, so initial and gifted ones never
            // raise the price; for example, employee_cost 50, growth 2 and 3 bought give 400 times
            // the two research factors.
            return (_static.employee_cost * Math.Pow(_static.employee_growth, employeesBought)
                    * _market.Research.employeeCostMultiplier * _market.Research.salaryReduction)
                .RoundToMostSignificantFigures(3);
        }

        /// <summary>
        /// Same geometric rule keyed on researchLevel, with no research multiplier.
        /// </summary>
        public double NextLevelResearchCost =>
            (_static.research_cost * Math.Pow(_static.research_growth, researchLevel)).RoundToMostSignificantFigures(3);

        public double GetCamerasPrice => _static.cameras_price;
        public double GetSecurityPrice => _static.security_price;

        public int GetPointsForMaxRating(int evolution)
        {
            var points = _static.points_for_max_rating;
            // Evolution is clamped into the array, so with 3 entries evolution 5 reads index 2 and
            // negatives read index 0; an empty array gives 0.
            return points.Length == 0 ? 0 : points[Math.Clamp(evolution, 0, points.Length - 1)];
        }

        public int ProductsCount => _static.products.Length;
        public int ProductIndex => FindIndexForLevel(level);

        /// <summary>
        /// Index of the last product whose level is reached; 0 before the first one.
        /// </summary>
        public int FindIndexForLevel(int forLevel)
        {
            // With product levels {1, 10, 25}, level 12 gives 1 and level 0 gives 0.
            return LastReached(_static.products.Length, i => _static.products[i].level, forLevel);
        }

        public int GetLevelRequiredForProduct(int productIndex)
        {
            return IsProduct(productIndex) ? _static.products[productIndex].level : 0;
        }

        public float GetMultiplierForProduct(int productIndex)
        {
            // Out-of-range indexes get neutral defaults: required level 0, multiplier 1, empty
            // icon.
            return IsProduct(productIndex) ? _static.products[productIndex].multiplier : 1;
        }

        public string GetIconNameForProduct(int productIndex)
        {
            return IsProduct(productIndex) ? _static.products[productIndex].icon : "";
        }

        /// <summary>
        /// With prefab_levels {1, 5, 20}, level 7 appends "_1"; an empty array appends "_0".
        /// </summary>
        public string currentLevelPrefab =>
            _static.prefab + "_" + LastReached(_static.prefab_levels.Length, i => _static.prefab_levels[i], level);

        public int currentQueueIndexPrefab
        {
            get
            {
                int index = 0;
                // Counts thresholds reached instead of taking an index, so thresholds {1, 10} give
                // 2 at level 10 and 0 at level 0.
                foreach (var queueLevel in _static.queue_levels)
                {
                    if (level >= queueLevel) index++;
                }

                return index;
            }
        }

        /// <summary>
        /// Ride animation speed: research levels speed it up, the shop-speed research (a duration
        /// factor below 1) too.
        /// </summary>
        public float GetAnimationSpeed()
        {
            // Dividing by the research factor makes a factor below 1 speed the ride up;
            // research_speed 0.1, researchLevel 3, speedMultiplier 1 and factor 0.8 give 1.3 / 0.8
            // = 1.625.
            return (float)((1 + researchLevel * _static.research_speed) * speedMultiplier
                           / _market.Research.GetSpeedMultiplier(id));
        }

        /// <summary>
        /// Seconds a cashier needs per client.
        /// </summary>
        public float CalculateCheckoutDuration()
        {
            // production holds seconds per client for checkouts, so each factor shortens it;
            // production 6 with LevelFactor 1.5 and the other factors at 1 gives 4 seconds.
            return (float)(_static.production / LevelFactor / _market.Research.cashierSpeedMutliplier / speedMultiplier);
        }

        /// <summary>
        /// Shops and toilets: money per client now. Checkouts and parking: clients per minute.
        /// </summary>
        public double GetCurrentProduction()
        {
            // The video state comes from the market's server clock, so the result can change
            // between calls with nothing changed here.
            return GetProduction(_market.IsVideoPowerUpActive);
        }

        public double GetCurrentProductionWithVideo() => GetProduction(true);
        public double GetCurrentProductionWithNoVideo() => GetProduction(false);

        /// <summary>
        /// Ticket a client pays at this checkout; each built shop raises it.
        /// </summary>
        public double GetTicketCost(int shopsBuilt)
        {
            // For example, ticket 10, ticket_growth 0.5 and 4 shops give 10 × 3 = 30 times the
            // market's earnings multiplier; no per-zone research factor applies.
            return _static.ticket * (1 + _static.ticket_growth * shopsBuilt) * _market.GetEarningsMultiplier(_market.IsVideoPowerUpActive);
        }

        /// <summary>
        /// Levels 0 and 1 both give 1; each further level adds production_growth, so growth 0.5 at
        /// level 5 gives 3.
        /// </summary>
        private double LevelFactor => 1 + _static.production_growth * (Math.Max(level, 1) - 1);

        private double GetProduction(bool video)
        {
            // Unbuilt zones produce nothing, so callers can sum over every zone.
            if (!IsBuilt)
            {
                return 0;
            }

            if (isCheckout)
            {
                // Turns seconds per client into clients per minute; 4 seconds gives 15.
                return 60.0 / CalculateCheckoutDuration();
            }

            if (_static.type == "parking")
            {
                // Parking already holds clients per minute and takes no product, research or
                // earnings factor.
                return _static.production * LevelFactor;
            }

            // Shops and toilets take the current product's multiplier, the zone's research
            // earnings and the market's earnings multiplier.
            return _static.production * LevelFactor * GetMultiplierForProduct(ProductIndex) * productionMultiplier
                   * _market.Research.GetEarningsMultiplier(id) * _market.GetEarningsMultiplier(video);
        }

        private bool IsProduct(int productIndex) => productIndex >= 0 && productIndex < _static.products.Length;

        private static int LastReached(int count, Func<int, int> levelAt, int forLevel)
        {
            int index = 0;
            for (int i = 0; i < count; i++)
            {
                // Uses <= and keeps scanning, so the last qualifying index in array order wins
                // even with unsorted levels; 0 when none qualifies.
                if (levelAt(i) <= forLevel) index = i;
            }

            return index;
        }
    }
}
