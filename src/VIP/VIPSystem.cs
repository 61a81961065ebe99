/*
 * Schedules and settles VIP visits to the market. While the VIP zone is free, Tick adds elapsed
 * time. Once video and tutorial conditions hold and the random delay has passed, it spawns a
 * pooled helicopter with one VIP passenger, and the zone stays blocked until DestroyHelicopter
 * frees it. Each new passenger rolls a reward tier, a reward type, a money multiplier and the next
 * spawn delay from the VIP template for the current evolution; the server sizes a gems reward
 * asynchronously. Claims pay money from production per second, or gems after server confirmation,
 * and a parallel path handles VIP cars by id.
 */
using System;
using System.Collections.Generic;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.video;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.IoC;
using Zaltanix.Frameworks;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.VIP.Calls;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Zaltanix.IdleMarket.VIP
{
    public class VIPSystem
    {
        /// <summary>
        /// Not read by Tick in this class. It requires video availability, the MoneyVans tutorial,
        /// no registered VIP persons and an elapsed spawn delay.
        /// </summary>
        public bool CanSpawnVIPClient
        {
            get
            {
                if (!VideoSystem.IsVideoAvailable())
                    return false;

                if (!tutorialSystem.IsCompleted(ETutorial.MoneyVans))
                {
                    return false;
                }

                if (_persons.Count > 0)
                {
                    return false;
                }

                return ElapsedTimeSinceLastSpawn >= NextSpawnDelay;
            }
        }

        /// <summary>
        /// Tick uses this gate. It counts registered VIP cars, not the helicopter, so the
        /// helicopter is held back by IsVIPZoneAvailable instead.
        /// </summary>
        public bool CanSpawnVIPCar
        {
            get
            {
                if (!VideoSystem.IsVideoAvailable())
                    return false;

                if (!tutorialSystem.IsCompleted(ETutorial.MoneyVans))
                {
                    return false;
                }

                if (_cars.Count > 0)
                {
                    return false;
                }

                return ElapsedTimeSinceLastSpawn >= NextSpawnDelay;
            }
        }

        /// <summary>
        /// Stays false until Init, so Tick does nothing before initialization. CreateHelicopter
        /// clears it and DestroyHelicopter sets it again, which allows one helicopter at a time.
        /// </summary>
        public bool IsVIPZoneAvailable { get; private set; }

        /// <summary>
        /// CreatePerson resets this to zero, and it only grows in Tick while the zone is open. The
        /// wait for the next spawn therefore counts from when the helicopter is destroyed.
        /// </summary>
        public float ElapsedTimeSinceLastSpawn { get; private set; }

        public int NewestVIPClientId { get; private set; }

        public int NewestVIPCarId { get; private set; }

        public float InitialSpawnDelay { get; private set; }

        public float NextSpawnDelay { get; private set; }

        protected UISystem UiSystem { get; private set; }

        protected MarketSystem MarketSystem { get; private set; }

        protected MarketGameStaticModel StaticModel { get; private set; }

        protected CarVIPController.Factory CarFactory { get; private set; }

        protected CallFactory CallFactory { get; private set; }

        protected VideoAdSystem VideoSystem { get; private set; }

        protected IAssertionSystem Assert { get; private set; }

        /// <summary>
        /// Looked up again on every access; CreatePerson reads it four times. It falls back from
        /// VIP_ plus the evolution down through VIP_0, then to VIP, and may return null after
        /// logging. For example, at evolution 3 with only VIP_1 defined, it returns VIP_1.
        /// </summary>
        protected Parking.MoneyVans.MoneyVanStaticModel VipTemplate
        {
            get
            {
                string name = "VIP_" + MarketSystem.GetModel().evolution;
                Parking.MoneyVans.MoneyVanStaticModel template = StaticModel.GetMoneyVan(name);

                if (template == null)
                {
                    Debug.LogError("#VIP# No template found for " + name + ".Using the last defined one.");

                    // The loop starts at the current evolution, so it retries the name that just
                    // failed before counting down.
                    for (int i = MarketSystem.GetModel().evolution; i >= 0 && template == null; i--)
                    {
                        template = StaticModel.GetMoneyVan("VIP_" + i);
                    }

                    if (template == null)
                    {
                        Debug.LogError("#VIP# No previous template found. Trying to use the default one.");
                        template = StaticModel.GetMoneyVan("VIP");
                        if (template == null)
                        {
                            Debug.LogError("#VIP# No template found for VIP car, not even the default one. WTF has happened?!");
                        }
                    }   
                }
                

                return template;
            }
        }

        /// <summary>
        /// Keyed by person id. The helicopter passenger always uses id -1.
        /// </summary>
        readonly Dictionary<int, PeopleVIPController> _persons;
        readonly Dictionary<int, CarVIPController> _cars;
        [Inject] protected PremiumResearchRuntimeModel premiumResearchRuntimeModel;
        [Inject] protected PeopleSystem peopleSystem;
        [Inject] protected TutorialSystem tutorialSystem;
        [Inject(Id = "gameplay")] protected GameObjectPool _gameplayPool;

        /// <summary>
        /// Only the latest helicopter is tracked. The zone flag keeps a second one from spawning
        /// while this is set.
        /// </summary>
        private VIPHelicopter _lastSpawnedHelicopter;
        [Inject] IAnalyticsProvider _analytics;
        public VIPSystem(UISystem uiSystem, MarketSystem marketSystem, IGameStaticModel staticModel, CarVIPController.Factory carFactory, CallFactory callFactory, VideoAdSystem videoSystem, 
            IAssertionSystem assert)
        {
            UiSystem = uiSystem;
            MarketSystem = marketSystem;
            // VipTemplate reads templates through this cast reference.
            StaticModel = staticModel as MarketGameStaticModel;
            CarFactory = carFactory;
            CallFactory = callFactory;
            VideoSystem = videoSystem;
            Assert = assert;

            _persons = new Dictionary<int, PeopleVIPController>();
            _cars = new Dictionary<int, CarVIPController>();
        }

        /// <summary>
        /// Must run before Tick to open the zone and set the first delay from the template.
        /// </summary>
        public void Init()
        {
            IsVIPZoneAvailable = true;
            InitialSpawnDelay = VipTemplate.initialSpawnDelay;
            NextSpawnDelay = InitialSpawnDelay;
        }

        public void Tick(float deltaTime)
        {
            if (!IsVIPZoneAvailable)
                return;

            // Time accumulates only while the zone is open.
            ElapsedTimeSinceLastSpawn += deltaTime;

            if (CanSpawnVIPCar)
            {
                CreateHelicopter();
            }
        }

        public VIPHelicopter CreateHelicopter()
        {
            VIPHelicopter helicopter = _gameplayPool.Provide<VIPHelicopter>("VIPHelicopter");
            helicopter.transform.position = MarketSystem.VIPSpawnPoint.position;
            helicopter.Initialize();

            PeopleVIPController person;
            // Reuses a passenger still registered under id -1, because CreatePerson uses
            // Dictionary.Add, which throws on a duplicate key.
            if (_persons.ContainsKey(-1))
            {
                person = _persons[-1];
            }
            else
            {
                person = CreatePerson(-1);
            }
            
            helicopter.AddPassenger(person);
            helicopter.EnterParking();

            // Blocks Tick until DestroyHelicopter reopens the zone.
            IsVIPZoneAvailable = false;

            _lastSpawnedHelicopter = helicopter;
            return helicopter;
        }

        public void DestroyHelicopter()
        {
            VIPHelicopter helicopter = _lastSpawnedHelicopter;

            if (helicopter == null)
                return;

            // Passengers are removed before the helicopter goes back to the pool. Their list is
            // replaced on the next Initialize.
            foreach (var passenger in helicopter.passengers)
            {
                RemovePerson(passenger.GetId());
            }

            _gameplayPool.unloadObject(helicopter.gameObject);
            _lastSpawnedHelicopter = null;
            // Reopening the zone lets Tick count time toward NextSpawnDelay again.
            IsVIPZoneAvailable = true;
        }

        /// <summary>
        /// Destruction is deferred: ExitParking runs OnHelicopterLeaves ten seconds after the
        /// fly-out starts. Nothing happens when no helicopter is spawned.
        /// </summary>
        public void MakeHelicopterLeave()
        {
            if (_lastSpawnedHelicopter != null)
            {
                _lastSpawnedHelicopter.ExitParking(OnHelicopterLeaves);
            }
        }

        /// <summary>
        /// Expects a spawned helicopter. It pays every passenger from the helicopter's visual
        /// point, then sends it away, which later destroys it.
        /// </summary>
        public void ClaimHelicopterReward()
        {
            VIPHelicopter helicopter = _lastSpawnedHelicopter;

            foreach (var passenger in helicopter.passengers)
            {
                ClaimClientReward(passenger, helicopter.WorldVisualPoint);
            }

            MakeHelicopterLeave();
        }

        void OnHelicopterLeaves()
        {
            DestroyHelicopter();
        }


        #region Persons

        public bool IsVIPPerson(int id)
        {
            return _persons.ContainsKey(id);
        }

        public PeopleVIPController CreatePerson(int id)
        {
            // The tier is rolled once and shared by the money multiplier and the next spawn delay,
            // so each multiplier comes with that tier's delay range.
            int tier = SelectRandomRewardTier(VipTemplate);

            var personModel = new PeopleModel
            {
                id = id,
                isVIP = true,
                reward = SelectRandomReward(VipTemplate),
                rewardVIPMoneyMultiplier = CalculateRandomVIPMoneyMultiplierReward(VipTemplate, tier)
            };

            // Example: a multiplier of 2.5 with 40 production per second gives 100 accumulated
            // cash.
            personModel.accumulatedCash = personModel.rewardVIPMoneyMultiplier * MarketSystem.GetModel().TotalProductionPerSecond;

            var personView = CreatePersonView();

            var controller = new PeopleVIPController(MarketSystem, personModel, personView, peopleSystem, this);
            controller.Initialize();

            // Each new person restarts the spawn timer with a fresh tier-based delay.
            ElapsedTimeSinceLastSpawn = 0f;
            NextSpawnDelay = CalculateRandomSpawnDelay(VipTemplate, tier);

            _persons.Add(id, controller);

            // The gems amount arrives asynchronously. ClaimClientReward pays gems only once a
            // positive amount has been stored.
            if (personModel.reward == PeopleModel.RewardType.Gems)
            {
                AskServerToCalculateGemsRewardAmount(gemsAmount =>
                {
                    bool wasCalculatedTooLateAndRewardIsMoney = personModel.reward == PeopleModel.RewardType.MoneyFromMissingGems;
                    bool hasGems = gemsAmount > 0;

                    // If the reward was already turned into MoneyFromMissingGems before the reply,
                    // the server amount is dropped and the money reward stands.
                    if (wasCalculatedTooLateAndRewardIsMoney)
                    {
                        Debug.LogError("#VIP# Server took too much time to calculate gems and money has been used instead. Ignoring gems from server.");
                        personModel.rewardVIPGems = 0;
                        return;
                    }

                    if (hasGems)
                    {
                        personModel.rewardVIPGems = gemsAmount;
                    }
                    else
                    {
                        // Zero gems, which is also what a failed request reports, turns the reward
                        // into money.
                        personModel.reward = PeopleModel.RewardType.MoneyFromMissingGems;
                        personModel.rewardVIPGems = 0;
                    }
                });
            }

            NewestVIPClientId = id;

            return controller;
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public PeopleVIPController FindPerson(int id)
        {
            _persons.TryGetValue(id, out PeopleVIPController ctrl);
            return ctrl;
        }

        public void RemovePerson(int id)
        {
            PeopleVIPController person = FindPerson(id);
            if (person == null)
                return;

            // A person without a view stays registered. Otherwise the entry is dropped and the
            // view goes back to the pool.
            if (person.view == null)
                return;

            _persons.Remove(id);
            _gameplayPool.unloadObject(person.view.gameObject);
        }

        public void ClaimClientReward(PeopleVIPController personController, Vector3 worldOriginPoint)
        {
            // Log-only assertion: a null controller logs an error and the claim is skipped.
            if (!Assert.IsNotEqual(personController, null, "No VIP person found when claiming the VIP car rewards", EErrorMode.LogErrorOnly))
                return;

            // Gems are paid only for a Gems reward with a positive amount. Every other case pays
            // money.
            if (personController.GetModel().reward == PeopleModel.RewardType.Gems && personController.GetModel().rewardVIPGems > 0)
            {
                ClaimGemsReward(personController, worldOriginPoint);
            }
            else
            {
                ClaimMoneyReward(personController, worldOriginPoint);
            }
        }

        void ClaimGemsReward(PeopleVIPController personController, Vector3 worldOriginPoint)
        {
            CallVIPGemsClaim call = CallFactory.Create<CallVIPGemsClaim>();

            // The gems effects and analytics happen only after the server confirms the claim; a
            // failed claim pays the money reward instead.
            call.Call((reply) =>
                {
                    // The amount is read when the reply arrives, so it is the server value that
                    // CreatePerson stored.
                    int gemsReward = personController.GetModel().rewardVIPGems;
                    SendGemsAddedAnalytic(gemsReward);
                    UiSystem.Effects.ShowGemsExplosion();
                    UiSystem.Effects.AddGemsAnimated(gemsReward, worldOriginPoint);

                },
                (reply) =>
                {
                    ClaimMoneyReward(personController, worldOriginPoint);
                });
        }

        void ClaimMoneyReward(PeopleVIPController personController, Vector3 worldOriginPoint)
        {
            var peopleModel = personController.GetModel();

            if (!Assert.IsNotEqual(peopleModel, null, "No VIP person found when claiming the VIP car money rewards", EErrorMode.LogErrorOnly))
                return;

            // Example: a multiplier of 4.5 with 40 production per second pays 180.
            var money = CalculateMoneyReward(peopleModel.rewardVIPMoneyMultiplier);

            UiSystem.Effects.ShowMoneyExplosion();
            UiSystem.Effects.AddMoneyAnimated(money, worldOriginPoint);
        }

        static PeopleModel.RewardType SelectRandomReward(Parking.MoneyVans.MoneyVanStaticModel vipTemplate)
        {
            float probabilityOfCash = vipTemplate.cashProbability;
            // Range(0, 100) gives 0 to 99 and the test is <, so cashProbability 30 picks money
            // for 30 of the 100 values.
            return Random.Range(0, 100) < probabilityOfCash ? PeopleModel.RewardType.Money : PeopleModel.RewardType.Gems;
        }

        public void ExitMarket(int id)
        {
            // Expects a registered id, since FindPerson returns null for an unknown one.
            FindPerson(id).GoToExit();
        }

        PeopleVIPView CreatePersonView()
        {
            return _gameplayPool.Provide<PeopleVIPView>("PeopleVIPView");
        }
        #endregion

        #region Cars

        public bool IsVIPCar(int id)
        {
            return _cars.ContainsKey(id);
        }

        public CarVIPController CreateCar(int id)
        {
            var carModel = new CarModel(id);
            carModel.isVIP = true;

            var carView = CreateCarView();

            var controller = CarFactory.Create(carModel, carView);

            // Dictionary.Add throws if a car with this id is already registered.
            _cars.Add(carModel.id, controller);

            NewestVIPCarId = id;

            return controller;
        }

        /// <summary>
        /// Removes the VIP persons inside and the dictionary entry. The car view is not returned to
        /// the pool here.
        /// </summary>
        public void RemoveCar(int id)
        {
            CarVIPController car = FindCar(id);
            if (car == null)
                return;

            if (car.Model != null && car.Model.peopleInside != null)
            {
                foreach (PeopleController people in car.Model.peopleInside)
                {
                    RemovePerson(people.GetId());
                }
            }

            _cars.Remove(id);
        }

        public CarVIPController FindCar(int id)
        {
            _cars.TryGetValue(id, out CarVIPController ctrl);
            return ctrl;
        }

        public void ForceParkVIPCars()
        {
            foreach (CarVIPController carVipController in _cars.Values)
            {
                carVipController.ForcePark();
            }
        }

        /// <summary>
        /// Pays each person inside from the car's visual point, empties the car, then sends it out
        /// of parking.
        /// </summary>
        public void ClaimCarReward(int carId)
        {
            CarVIPController car = FindCar(carId);
            if (!Assert.IsNotEqual(car, null, "No VIP car found when claiming the VIP car rewards.", EErrorMode.LogErrorOnly))
                return;
            if (!Assert.IsNotEqual(car.Model, null, "No VIP car model found when claiming the VIP car rewards.", EErrorMode.LogErrorOnly))
                return;

            foreach (var personBase in car.Model.peopleInside)
            {
                // The as cast gives null for a person that isn't a PeopleVIPController;
                // ClaimClientReward then logs it and skips it.
                ClaimClientReward(personBase as PeopleVIPController, car.WorldVisualPoint);
            }

            car.RemovePeopleInside();
            car.ExitParking();
        }

        public void LeaveParking(int carId)
        {
            CarVIPController car = FindCar(carId);
            // Unknown ids are ignored.
            if (car == null)
                return;
            car.ExitParking();
        }

        CarVIPView CreateCarView()
        {
            return _gameplayPool.Provide<CarVIPView>("CarVIPView");
        }
        #endregion

        #region Utils

        /// <summary>
        /// Money is production per second times the multiplier, so a multiplier of 0 pays nothing.
        /// </summary>
        public double CalculateMoneyReward(float multiplier)
        {
            var moneyPerSec = MarketSystem.GetModel().TotalProductionPerSecond;

            return moneyPerSec * multiplier;
        }

        void AskServerToCalculateGemsRewardAmount(Action<int> onCalculated)
        {
            CallCalculateVIPGems call = CallFactory.Create<CallCalculateVIPGems>();

            call.Call((reply) =>
                {
                    onCalculated(call.prizeGems);
                },
                (reply) => 
                {
                    // On failure the callback gets 0, which CreatePerson treats as no gems.
                    onCalculated(0);
                });
        }

        /// <summary>
        /// Walks cumulative percentages. For example, probabilities 50, 30, 20 with a roll of 65
        /// pass 50 and stop at 80, giving tier 1. A roll the values don't cover, because they sum
        /// under 100, falls to the last tier.
        /// </summary>
        static int SelectRandomRewardTier(Parking.MoneyVans.MoneyVanStaticModel vipTemplate)
        {
            var random = Random.Range(0, 100);
            var probabilityAcc = 0f;

            for (int i = 0; i < vipTemplate.probabilities.Length; ++i)
            {
                probabilityAcc += vipTemplate.probabilities[i];

                if (random < probabilityAcc)
                    return i;
            }

            return vipTemplate.probabilities.Length - 1;
        }

        float CalculateRandomVIPMoneyMultiplierReward(Parking.MoneyVans.MoneyVanStaticModel vipTemplate, int tier)
        {
            float min = vipTemplate.minAmount[tier];
            float max = vipTemplate.maxAmount[tier];
            var vipMultiplier = premiumResearchRuntimeModel.rewardVipMultiplier;
            // Float Random.Range can return either end. For example, min 2, max 4, a roll of 3 and
            // a research multiplier of 1.5 give 4.5.
            return Random.Range(min, max) * vipMultiplier;
        }

        static float CalculateRandomSpawnDelay(Parking.MoneyVans.MoneyVanStaticModel vipTemplate, int tier)
        {
            float min = vipTemplate.minSpawnDelay[tier];
            float max = vipTemplate.maxSpawnDelay[tier];

            // Picks a delay from the tier's range, compared against the time Tick accumulates from
            // deltaTime.
            return Random.Range(min, max);
        }

        void SendGemsAddedAnalytic(int gemsAmount)
        {
            // Records the gems as a resource source with the fixed labels VIDEO and VIP_CAR,
            // including gems paid from the helicopter.
            var evt = new ResourceEvent(ResourceEvent.EType.Source, "VIDEO", "VIP_CAR",
                gemsAmount, "gems");

            _analytics.SendEvent(evt);
        }
        #endregion
    }
}
