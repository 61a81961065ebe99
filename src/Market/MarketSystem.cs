/*
 * Runs one market: it keeps a MarketModel handed in by Init and works on it together with
 * dependencies injected by Zenject. Purchases go through shared checks that compare _model.money
 * with a price, subtract it and then refresh visuals, statistics and bus events. These purchases
 * include generator levels, employees, research, evolution and parking extras. Customers are moved
 * through the waiting-zone and checkout queues by id, with PeopleSystem holding the per-person
 * state. Offline earnings come from SimulateMarketProduction, which splits the absent time into
 * segments, prices them with CalculateProduction and then refills shops and parking through
 * PopulateMarket. Init must run before almost any other member, because nearly everything
 * dereferences _model.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Frameworks.Achievements.Systems;
using Zaltanix.IdleMarket.BuildAnimation;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Parking;
using Zaltanix.IdleMarket.PathFinding;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.ShopRating;
using Zaltanix.IdleMarket.Toilets;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.IdleMarket.VIP;
using zaltanix.corebase.user;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Market
{
    public class MarketSystem : MonoBehaviour
    {
        /// <summary>
        /// Offline caps in seconds: 10 * 60 * 60 = 36000 (ten hours) with the general manager and 2
        /// * 60 * 60 = 7200 (two hours) without it, both later scaled by the research offline
        /// multiplier.
        /// </summary>
        public const int PRO_MANAGER_TIME = 10 * 60 * 60;
        public const int FREE_MANAGER_TIME = 2 * 60 * 60;

        /// <summary>
        /// Only hidden by Init; this class does not otherwise drive this timer.
        /// </summary>
        [SerializeField] private Timer _timer;
        [SerializeField] private MarketView _view;
        /// <summary>
        /// AddMoney uses this to show floating money above the paying person.
        /// </summary>
        [SerializeField] public MarketVisualFeedbackSystem VisualFeedback;

        [SerializeField]
        private BuildAnimationController _buildAnimationController;

        /// <summary>
        /// HasGeneralManager looks up the premium research entry on this model.
        /// </summary>
        [Inject(Id = "localplayer")] protected MarketGameDynamicModel GameDynamicModel { get; private set; }

        [Inject]
        private MarketGameStaticModel _marketStaticModel;

        /// <summary>
        /// AddGems and SpendGems change the "gems" resource on this user model, not anything in
        /// MarketModel.
        /// </summary>
        [Inject(Id = "localplayer")] protected UserModel UserModel { get; private set; }
        [Inject] protected Messaging.IMessageBus MessageBus { get; private set; }
        
        [Inject]
        private AudioSystem _audioSystem;

        [Inject]
        private IAchievementSystem _achievementSystem;

        [Inject]
        public PeopleSystem PeopleSystem;

        /// <summary>
        /// RefreshGeneratorControllers takes generator controller objects from this pool, and
        /// DeleteAllGenerators returns them to it.
        /// </summary>
        [Inject(Id = "gameplay")]
        private GameObjectPool _gameplayPool;

        [Inject]
        private CheckoutSystem _checkoutSystem;

        [Inject]
        private PathFindingSystem _pathFindingSystem;

        [Inject]
        private CarSystem _carSystem;

        [Inject]
        private SaveSystem _saveSystem;

        [Inject]
        private QuestController _questController;
        
        [Inject]
        private PremiumResearchRuntimeModel _premiumResearchModel;

        [Inject]
        protected UISystem _uiSystem;

        [Inject]
        public PremiumResearchesBackup researchesBackup;
        
        [Inject]
        private ReviewSystem _reviewSystem;

        [Inject]
        private TutorialSystem _tutorialSystem;

        /// <summary>
        /// Set to true by Init; PopulateMarket only fills the parking while this is true.
        /// </summary>
        public bool IsCarSpawnEnabled { get; private set; }

        /// <summary>
        /// Null until Init assigns it; every property and method that reads zones, money or queues
        /// depends on it.
        /// </summary>
        private MarketModel _model;

        /// <summary>
        /// Looks up the static evolution entry for the market's current evolution index on every
        /// read.
        /// </summary>
        public MarketEvolutionModel EvolutionModel
        {
            get { return _marketStaticModel.GetMarketEvolutionFor(_model.evolution); }
        }

        public Transform VIPSpawnPoint => _view.VIPSpawnPoint;
        public MarketView View => _view;

        /// <summary>
        /// Reads through _model, so it throws before Init.
        /// </summary>
        public ParkingController parkingController => _model.parkingController;
        /// <summary>
        /// Created in Init with this instance, after _model is assigned, because GetGeneralRating
        /// asks it for per-zone ratings.
        /// </summary>
        public ShopRatingSystem ShopRatingSystem { get; private set; }
        public bool IsSubscribedToEvents { get; private set; }

        /// <summary>
        /// Time window used by SimulateMarketProduction. For example, with an offlineMultiplier of
        /// 1.5 it is floor(7200 * 1.5) = 10800 without a manager and floor(36000 * 1.5) = 54000
        /// with one.
        /// </summary>
        public int GeneralManagerTime
        {
            get
            {
                return HasGeneralManager ? MaxTimePremiumManager : MaxTimeNoManager;
            }
        }
        
        public int MaxTimeNoManager {
            get { return (int)Mathf.Floor(FREE_MANAGER_TIME * _premiumResearchModel.offlineMultiplier); }
        }
        
        public int MaxTimePremiumManager {
            get { return (int)Mathf.Floor(PRO_MANAGER_TIME * _premiumResearchModel.offlineMultiplier); }
        }

        /// <summary>
        /// The manager counts as owned whenever a "GENERAL_MANAGER" premium research entry exists,
        /// regardless of its level.
        /// </summary>
        public bool HasGeneralManager
        {
            get { return GameDynamicModel.GetPremiumResearch("GENERAL_MANAGER") != null; }
        }

        public int PeoplePurchasingInMarketCount => PeopleSystem.PeoplePurchasingCount;

        /// <summary>
        /// Returns true on the first shop that is unbuilt, unlocked and affordable. Tick polls this
        /// on every call, so each frame walks all zones.
        /// </summary>
        public bool CanBuildNewShop
        {
            get
            {
                foreach (var sellingPointModel in _model.zones.Values)
                {
                    if (sellingPointModel.isShop && !sellingPointModel.IsBuilt &&
                        IsShopUnlocked(sellingPointModel.id))
                    {
                        var buildCost = sellingPointModel.BuildCost;
                        if (_model.money >= buildCost)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Reads the "FERRIS_WHEEL" zone directly, without the presence check that
        /// GetGeneratorModel uses, and compares its build cost with the current money.
        /// </summary>
        public bool CanBuildBakery
        {
            get
            {
                GeneratorModel bakery = _model.zones["FERRIS_WHEEL"];
                double buildCost = bakery.BuildCost;
                return _model.money >= buildCost;
            }
        }

        /// <summary>
        /// Setup order matters. The model and shop cache come first because the view, the evolution
        /// multiplier, the rating system and the negative-money recovery all read the model.
        /// GameStartedEvent is sent last so listeners see a fully initialised market.
        /// </summary>
        public void Init(MarketModel model)
        {
            IsCarSpawnEnabled = true;
            _model = model;
            _model.CreateShopsCache();
            _view.Init(model);
            _model.evolutionMultiplier = 1f;
            // The loop is inclusive, so the multiplier is the product of every level's multiplier
            // from 0 up to the current one. For example, multipliers 1, 2 and 3 at evolution 2
            // give 6.
            for (int i = 0; i <= _model.evolution; i++)
            {
                _model.evolutionMultiplier *= _marketStaticModel.GetMarketEvolutionFor(i).multiplier;
            }

            _questController.Initialize();

            _timer.gameObject.SetActive(false);
            // A negative balance is replaced outright by TotalProductionPerSecond * 7200. At 5 per
            // second that gives 36000.
            if (_model.money < 0)
            {
                Debug.LogError(
                    "#Market# Found money lower than 0. This should not happen. Resetting money. Simulating 2 hours of production.");
                _model.money = CalculateEarnedMoneyByDuration(FREE_MANAGER_TIME);
            }

            ShopRatingSystem = new ShopRatingSystem(this);
            ShopRatingSystem.Initialize();
            
            _buildAnimationController.Initialize();
            MessageBus.Notify(new GameStartedEvent());
        }

        /// <summary>
        /// Only toggles the flag. Calling it while already subscribed first runs
        /// UnSubscribeToEvents, so the flag always ends up true.
        /// </summary>
        public void SubscribeToEvents()
        {
            if (IsSubscribedToEvents)
            {
                UnSubscribeToEvents();
            }

            IsSubscribedToEvents = true;
        }

        public void UnSubscribeToEvents()
        {
            if (!IsSubscribedToEvents)
            {
                return;
            }

            IsSubscribedToEvents = false;
        }

        /// <summary>
        /// Returns the live value view of the people dictionary. Adding or removing people while a
        /// caller enumerates it makes the enumerator throw.
        /// </summary>
        public Dictionary<int, PeopleModel>.ValueCollection GetPeopleList()
        {
            return _model.people.Values;
        }

        public void EnableCarSpawn()
        {
            IsCarSpawnEnabled = true;
        }

        public void DisableCarSpawn()
        {
            IsCarSpawnEnabled = false;
        }

        public double GetMoney()
        {
            return _model.money;
        }

        /// <summary>
        /// Returns the shopsBuilded counter, which LevelUpGenerator increments each time a shop
        /// reaches level 1.
        /// </summary>
        public int GetAvaiableZones()
        {
            return _model.shopsBuilded;
        }

        /// <summary>
        /// Highest valid evolution index, one less than the number of static evolution entries.
        /// </summary>
        public int MaxEvolutionLevel => _marketStaticModel.EvolutionCounts - 1;
        public int MaxShops => _marketStaticModel.GetMaxShopCount(_model.evolution);


        /// <summary>
        /// Returns false at the last level or when the next level's cost exceeds money. For
        /// example, with four entries and evolution 3, the next index 4 is above the maximum of 3.
        /// </summary>
        public bool CanEvolveMarket
        {
            get
            {
                int nextEvolutionIndex = GetModel().evolution + 1;
                if (nextEvolutionIndex > MaxEvolutionLevel)
                {
                    return false;
                }

                if (nextEvolutionIndex >= _marketStaticModel.EvolutionCounts)
                {
                    return false;
                }

                var evolutionCost = GetEvolutionCost(nextEvolutionIndex);
                if (GetModel().money < evolutionCost)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Out-of-range levels are clamped rather than rejected, so -1 reads level 0 and any value
        /// above the maximum reads the last level.
        /// </summary>
        public double GetEvolutionMultiplier(int evolutionLevel)
        {
            var index = Mathf.Clamp(evolutionLevel, 0, MaxEvolutionLevel);
            return _marketStaticModel.GetMarketEvolutionFor(index).multiplier;
        }

        public double GetEvolutionCost(int evolutionLevel)
        {
            var index = Mathf.Clamp(evolutionLevel, 0, MaxEvolutionLevel);
            // The static price is scaled by the research cost multiplier and then passed through
            // RoundToMostSignificantFigures with 3.
            return (_marketStaticModel.GetMarketEvolutionFor(index).price * _premiumResearchModel.evolutionCostMultiplier).RoundToMostSignificantFigures(3);
        }

        public MarketModel GetModel()
        {
            return _model;
        }

        /// <summary>
        /// Returns null for an unknown zone instead of throwing; FindModel below does the same
        /// lookup.
        /// </summary>
        public GeneratorModel GetGeneratorModel(string zone)
        {
            _model.zones.TryGetValue(zone, out var model);
            return model;
        }

        public GeneratorModel FindModel(string id)
        {
            _model.zones.TryGetValue(id, out var model);
            return model;
        }

        /// <summary>
        /// Returns null when no controller has been created for the id, for example after
        /// DeleteAllGenerators.
        /// </summary>
        public GeneratorControllerBase FindController(string id)
        {
            _model.generatorControllers.TryGetValue(id, out var controller);
            return controller;
        }

        public GeneratorViewBase FindView(string id)
        {
            var controller = FindController(id);
            if (controller == null)
            {
                return null;
            }

            return controller.View;
        }

        public bool IsShopBuilt(string shopId)
        {
            var shop = GetGeneratorModel(shopId);
            if (shop == null)
            {
                return false;
            }

            return shop.IsBuilt;
        }

        /// <summary>
        /// Does not check IsBuilt. A shop counts once its arena is at or below currentArena, which
        /// LevelUpGenerator raises to the highest arena of any zone levelled so far.
        /// </summary>
        public bool HasShopBeenBuilded(string shopId)
        {
            var shop = GetGeneratorModel(shopId);

            if (shop == null)
            {
                return false;
            }

            return shop.arena <= GetModel().currentArena;
        }

        /// <summary>
        /// A shop is unlocked when its evolution requirement is met and the previous built selling
        /// point found by the model is either absent or built.
        /// </summary>
        public bool IsShopUnlocked(string shopId)
        {
            var shop = GetGeneratorModel(shopId);

            if (IsShopLockedByEvolution(shop))
            {
                return false;
            }
            
            GeneratorModel prevBuiltShop = _model.FindPreviousBuiltSellingPoint(shop);

            if (prevBuiltShop == null)
            {
                return true;
            }

            return prevBuiltShop.IsBuilt;
        }

        public bool IsShopLockedByEvolution(string shopId)
        {
            var shop = GetGeneratorModel(shopId);
            return IsShopLockedByEvolution(shop);
        }

        /// <summary>
        /// A null shop counts as not locked. Otherwise, for example, a shop needing evolution 2
        /// stays locked while the market is at 1.
        /// </summary>
        public bool IsShopLockedByEvolution(GeneratorModel shop)
        {
            if (shop == null)
            {
                return false;
            }

            return shop.MinEvolutionNeeded > _model.evolution;
        }

        public GeneratorModel GetParkingModel()
        {
            return _model.parkingModel;
        }

        /// <summary>
        /// Returns true only when the level was bought. On success it also updates counters,
        /// statistics, achievements, visuals and path finding, and sends the bus event that matches
        /// the zone type.
        /// </summary>
        public bool LevelUpGenerator(string zone, bool updateVisuals = true)
        {
            var model = _model.zones[zone];
            // The controller is fetched by indexer, so RefreshGeneratorControllers must have
            // created one for this zone first.
            var controller = _model.generatorControllers[zone];
            
            var oldLevel = model.level;
            // The PlayerPrefs flag is read before anything changes and decides later whether the
            // build animation plays; nothing in this class writes that key.
            bool wasBuiltBefore = PlayerPrefs.GetInt($"ANALYTICS/SHOPS/IS_BUILT/{zone}") == 1;
            double productionPrice = 0;
            // currentArena is raised before the affordability check, so even a failed purchase can
            // advance it.
            _model.currentArena = Math.Max(_model.currentArena, model.arena);

            // Parking is priced as its next employee, while every other zone uses its level-up
            // price for the current level.
            if (zone == "PARKING")
            {
                productionPrice = model.GetCostNextEmployee();
            }
            else
            {
                productionPrice = model.GetLevelUpPriceForLevel(oldLevel);
            }

            if (!IsShopLockedByEvolution(model) && _model.money >= productionPrice)
            {
                _model.money -= productionPrice;
                model.level = oldLevel + 1;
                
                // Parking keeps its research level equal to its level.
                if (zone == "PARKING")
                {
                    model.researchLevel = model.level;
                }

                // Reaching level 1 means the shop was just built: the build counter, event and
                // statistic are updated and the game is saved. Higher levels only overwrite the
                // reach-level statistic with the new level.
                if (_model.zones[zone].isShop && model.level == 1)
                {
                    _model.shopsBuilded++;
                    MessageBus.Notify(new ShopBuildEvent(controller as GeneratorController));
                    AddToStatistic(QuestConstants.GetBuildStatistic(zone), 1);
                    _saveSystem.Save();
                }
                else if (_model.zones[zone].isShop)
                {
                    SetStatistic(QuestConstants.GetReachLevelStatistic(zone), model.level);
                }

                // The zone id itself is used as the achievement id.
                SendAchievementIfNotUnlocked(zone);

                // Market-wide visuals refresh only when updateVisuals is set. Path finding is
                // re-managed if either the controller or the market view reported a change, and
                // newly built shops play the build animation, which asks for a review afterwards
                // unless a tutorial is running.
                bool visualsUpdated = controller.BuildOrLevelUp(updateVisuals);
                if (updateVisuals)
                {
                    bool marketVisualsUpdated = RefreshMarketVisuals();
                    if (visualsUpdated || marketVisualsUpdated)
                    {
                        OnAnyMarketVisualChanged();

                        if (_model.zones[zone].isShop && !wasBuiltBefore)
                        {
                            _buildAnimationController.Play(zone, () =>
                            {
                                if (!_tutorialSystem.IsAnyTutorialRunning)
                                {
                                    _reviewSystem.AskForReview();
                                }
                            });
                        }
                    }
                }

                // Parking also buys an employee, which BuyEmployeeToGenerator prices at 0 for
                // parking, and then re-manages path finding again.
                if (zone == "PARKING")
                {
                    MessageBus.Notify(new ParkingMarketingUpgradedEvent(oldLevel + 1));
                    BuyEmployeeToGenerator(zone);
                    OnAnyMarketVisualChanged();
                }
                else if (model.isCheckout)
                {
                    MessageBus.Notify(new HireEmployeeEvent(controller as GeneratorController));
                }
                else
                {
                    MessageBus.Notify(new ProductUpgradedEvent(controller, oldLevel + 1));
                }

                var newLevel = oldLevel + 1;
                
                // ShopProductChangedEvent fires only when the new level maps to a different
                // product index than the old level.
                if (oldLevel >= 0)
                {
                    var newProductIndex = model.FindIndexForLevel(newLevel);
                    var oldProductIndex = model.FindIndexForLevel(oldLevel);
                    if (newProductIndex != oldProductIndex)
                    {
                        MessageBus.Notify(new ShopProductChangedEvent(model, newProductIndex));
                    }
                }

                
                return true;
            }

            return false;
        }

        /// <summary>
        /// Parking employees cost 0, so they go through whenever money is not negative. A failed
        /// purchase returns silently with no event.
        /// </summary>
        public void BuyEmployeeToGenerator(string zone)
        {
            var model = _model.zones[zone];
            double productionPrice = 0;

            if (zone != "PARKING")
            {
                productionPrice = model.GetCostNextEmployee();
            }

            if (_model.money >= productionPrice)
            {
                _model.money -= productionPrice;
                model.employeesBought++;
                // Visuals are refreshed before the controller is re-initialised with the updated
                // model.
                _model.generatorControllers[zone].RefreshVisuals(true, null);
                _model.generatorControllers[zone].Init(model);
                    
                if (zone != "PARKING")
                {
                    int totalPassengerCapacity = 0;
                    // Sums the cabin capacity over all employees and stores it as an absolute
                    // value. For example, cabins of 4, 4 and 6 store 14.
                    for (int ix = 0; ix < model.TotalEmployees; ix++)
                    {
                        totalPassengerCapacity += _model.generatorControllers[zone].View.GetCabinCapacity(ix); 
                    }
                    
                    SetStatistic(QuestConstants.GetBuildCabinStatistic(zone), totalPassengerCapacity);
                }
            }
            else
            {
                return;
            }

            if (zone == "PARKING")
            {
                MessageBus.Notify(new ParkingUpgradedEvent());
                // Parking records its employee total as the REACHPARKING_LEVEL statistic.
                SetStatistic("REACHPARKING_LEVEL", model.TotalEmployees);
            }
            else
            {
                var controller = FindController(zone);
                MessageBus.Notify(new HireEmployeeEvent(controller as GeneratorController));
            }
        }

        /// <summary>
        /// The money check comes before the maximum-level check. Either failure returns false
        /// without changing anything, and the price is read before researchLevel is incremented.
        /// </summary>
        public bool LevelUpResearch(string zone)
        {
            var model = _model.zones[zone];
            var researchPrice = model.NextLevelResearchCost;
            if (_model.money < researchPrice)
            {
                return false;
            }

            if (model.researchLevel >= model.MaxResearchLevel)
            {
                return false;
            }

            model.researchLevel++;
            _model.money -= researchPrice;
            _model.generatorControllers[zone].RefreshVisuals(true, null);

            OnAnyMarketVisualChanged();

            return true;
        }

        /// <summary>
        /// -1 marks an empty checkout queue.
        /// </summary>
        public int GetNextCheckoutInQueue()
        {
            if (_model.queueCheckout.Count == 0)
            {
                return -1;
            }
            return _model.queueCheckout[0];
        }

        /// <summary>
        /// Assumes the checkout queue holds at least one id.
        /// </summary>
        public void RemoveFirstCheckoutQueue()
        {
            _model.queueCheckout.RemoveAt(0);
        }

        /// <summary>
        /// Scans the waiting queue from the front. Ids without a controller are skipped but left in
        /// place, and the first customer that has not visited zoneId is removed and returned.
        /// Returning right after RemoveAt keeps the index shift harmless.
        /// </summary>
        public PeopleController GetCustomer(int zoneId)
        {
            for (int i = 0; i < _model.queueNextZone.Count; i++)
            {
                var customerController = PeopleSystem.GetControllerFor(_model.queueNextZone[i]);
                if (customerController == null)
                {
                    continue;
                }

                var hasVisited = customerController.HasVisited(zoneId);
                if (!hasVisited)
                {
                    _model.queueNextZone.RemoveAt(i);
                    return customerController;
                }
            }

            return null;
        }

        /// <summary>
        /// Writes each dictionary key into the model's id, so model.id always matches the key later
        /// used by FindView and RefreshZoneVisuals.
        /// </summary>
        public void RefreshGeneratorControllers()
        {
            foreach (var kp in _model.zones)
            {
                kp.Value.id = kp.Key;

                if (!_model.generatorControllers.ContainsKey(kp.Key))
                {
                    // New controllers are taken from the gameplay pool by the prefab name stored
                    // in the model. Checkouts are registered with CheckoutSystem only when their
                    // controller is first created.
                    string controllerPrefabName = kp.Value.controller;
                    var controllerObject = _gameplayPool.getObject(controllerPrefabName);
                    var controller = controllerObject.GetComponent<GeneratorControllerBase>();
                    controller.Init(kp.Value);
                    _model.generatorControllers.Add(kp.Key, controller);

                    if (kp.Value.isCheckout)
                    {
                        _checkoutSystem.AddCheckout(controller);
                    }
                }
                else
                {
                    _model.generatorControllers[kp.Key].Init(kp.Value);
                }
            }
        }

        /// <summary>
        /// Advances every generator controller by deltaTime, accumulates elapsed time and then
        /// shows or hides the manager notification from CanBuildNewShop.
        /// </summary>
        public void Tick(float deltaTime)
        {
            foreach (var controller in _model.generatorControllers.Values)
            {
                controller.Tick(deltaTime);
            }

            _model.elapsedTime += deltaTime;

            if (CanBuildNewShop)
            {
                ShowManagerNotification();
            }
            else
            {
                HideManagerNotification();
            }
        }

        public void RemoveFromWaitingZone(int peopleId)
        {
            _model.queueNextZone.Remove(peopleId);
        }

        /// <summary>
        /// The credited amount is the value PeopleSystem holds for this person, and the same number
        /// is shown as feedback at the person's world position.
        /// </summary>
        public void AddMoney(int peopleId)
        {
            double moneyValue = PeopleSystem.GetValueFor(peopleId);
            AddMoneyAmount(moneyValue);

            Vector3 worldPosition = PeopleSystem.GetWorldPosition(peopleId);
            VisualFeedback.ShowMoneyFeedback(moneyValue, worldPosition, 3f);
        }

        /// <summary>
        /// REACH_MONEY accumulates everything earned through this method, not the current balance;
        /// MoneyAddedEvent carries both the amount and the new balance.
        /// </summary>
        public void AddMoneyAmount(double money)
        {
            _model.money += money;
            AddToStatistic("REACH_MONEY", money);
            MessageBus.Notify(new MoneyAddedEvent(money, _model.money));
        }

        public void AddGems(int amount)
        {
            UserModel.resources["gems"].Value += amount;
        }

        public void SpendGems(int amount)
        {
            UserModel.resources["gems"].Value -= amount;
        }

        public void RemovePeople(int peopleId)
        {
            _model.people.Remove(peopleId);
        }

        /// <summary>
        /// Duplicate ids are logged and ignored; AddToCheckoutQueue has no such guard.
        /// </summary>
        public void AddToWaitingZoneQueue(int id)
        {
            if (_model.queueNextZone.Contains(id))
            {
                Debug.LogError("AddToWaitingZoneQueue already contains ID " + id);
                return;
            }
            _model.queueNextZone.Add(id);
        }

        public void AddToCheckoutQueue(int id)
        {
            _model.queueCheckout.Add(id);
        }

        /// <summary>
        /// Decrements the in-parking counter before PeopleSystem sends the person to the checkout.
        /// </summary>
        public void EnterMarket(int id)
        {
            _model.InParkingCounter--;
            PeopleSystem.GoToCheckout(id);
        }

        public void EnterWaitZone(int id)
        {
            PeopleSystem.SetInWaitingZone(id);
        }

        /// <summary>
        /// Registers the person in the people dictionary, whose Add throws on an id that is already
        /// present, before the controller starts parking.
        /// </summary>
        public void EnterToParking(int newId, PeopleController peopleController, PeopleModel peopleModel)
        {
            _model.people.Add(newId, peopleModel);
            peopleController.EnterParking();
        }

        /// <summary>
        /// VIPs are keyed by their model's own id.
        /// </summary>
        public void EnterVIPZone(PeopleVIPController controller)
        {
            _model.people.Add(controller.GetModel().id, controller.GetModel());
            controller.EnterParking();
        }

        /// <summary>
        /// The view's refresh runs as a coroutine on this component, so onCompleted fires later,
        /// not before this method returns.
        /// </summary>
        public void RefreshDecorations(Action onCompleted = null)
        {
            StartCoroutine(_view.RefreshDecorations(onCompleted));
        }

        public void RefresGeneratorVisual(string zone)
        {
            var generatorModel = _model.zones[zone];
            // Path finding is re-managed only when the controller reports that its visuals
            // changed.
            bool visualRefreshed = _model.generatorControllers[zone].RefreshVisuals(true, null);
            if (visualRefreshed)
            {
                OnAnyMarketVisualChanged();
            }
        }

        /// <summary>
        /// Checkouts are made movable before every zone is repositioned. Only the view's own
        /// refresh result is returned; the zone moves are not reported.
        /// </summary>
        public bool RefreshMarketVisuals()
        {
            var viewRefreshed = _view.RefreshVisuals();
            MakeCheckoutsMovables();
            
            foreach (var kp in _model.zones)
            {
                RefreshZoneVisuals(kp.Key);
            }

            if (HasGeneralManager)
            {
                _view.ShowManagerInOffice();
            }
            else
            {
                _view.HideManagerInOffice();
            }
            
            _view.RefreshEntrance();
            
            return viewRefreshed;
        }
        
        /// <summary>
        /// Parents every checkout view under the checkouts container and then makes the container
        /// static. Null models and checkouts without a view are skipped.
        /// </summary>
        private void MakeCheckoutsStatic()
        {
            var zones = _model.zones;
            foreach (var model in zones.Values)
            {
                if (model == null)
                {
                    continue;
                }
                
                if (model.isCheckout)
                {
                    GeneratorViewBase view = FindView(model.id);
                    if (view == null)
                    {
                        continue;
                    }
                            
                    view.transform.SetParent(_view.CheckoutsContainer.transform);
                }
            }
            
            _view.CheckoutsContainer.MakeStatic();
        }
        
        private void MakeCheckoutsMovables()
        {
            _view.CheckoutsContainer.MakeMovable();
        }
        
        /// <summary>
        /// Evolution-locked zones are left as they are. Other zones move their controller to the
        /// view's transform for the id, and a missing transform is only logged.
        /// </summary>
        public void RefreshZoneVisuals(string zoneId)
        {
            var generatorModel = _model.zones[zoneId];
            if (IsShopLockedByEvolution(generatorModel))
            {
                return; //View is locked, shouldn't update anything
            }
            Transform newTranform = _view.GetTransformFor(generatorModel.id);
            if (newTranform != null)
            {
                _model.generatorControllers[generatorModel.id].SetPosition(newTranform);
            }
            else
            {
                Debug.LogError("No pos for " + generatorModel.id);
            }
        }

        /// <summary>
        /// Called after any layout change so that path finding is updated.
        /// </summary>
        private void OnAnyMarketVisualChanged()
        {
            _pathFindingSystem.Manage();
        }

        public bool RefreshGeneratorVisuals(GeneratorController generator)
        {
            return generator.RefreshVisuals(true, null);
        }

        public Transform GetExitTransform()
        {
            return _view.GetExitTransform();
        }

        public Vector3 GetRandomWaitingPosition()
        {
            return _view.GetRandomWaitingPosition();
        }

        public Vector3 GetRandomCheckoutWaitingPosition()
        {
            return _view.GetRandomCheckoutWaitingPosition();
        }

        public Transform[] GetVIPGemsPathPoints()
        {
            return _view.GetVIPGemsPathPoints();
        }

        public Transform[] GetVIPMoneyPathPoints()
        {
            return _view.GetVIPMoneyPathPoints();
        }

        /// <summary>
        /// Linear estimate of production per second times seconds. For example, 5 per second over
        /// 7200 seconds gives 36000.
        /// </summary>
        public double CalculateEarnedMoneyByDuration(int seconds)
        {
            return _model.TotalProductionPerSecond * seconds;
        }

        /// <summary>
        /// Returns money earned between two timestamps in seconds, including moneyPending. The
        /// absent time is capped at GeneralManagerTime and split into boosted and unboosted parts
        /// by how long the video power-up was still running.
        /// </summary>
        public double SimulateMarketProduction(int startTimestamp, int endTimestamp)
        {
            if (startTimestamp >= endTimestamp)
            {
                // An empty or reversed range returns 0, and moneyPending is not included in that
                // case.
                return 0.0f;
            }

            int defaultPowerUpDuration = GeneralManagerTime;
            int realDuration = endTimestamp - startTimestamp;
            // Seconds of video boost left at the start of the absence, never negative.
            int videoEnabledTime =
                Math.Max(0, _model.finishVideoPowerUpTimestamp - startTimestamp);

            // videoActiveDuration is the part of the absence within the cap, and
            // videoInactiveDuration is the part beyond it. For example, a cap of 7200 and an
            // absence of 10000 give 7200 and 2800.
            bool useVideoMultiplier = realDuration > defaultPowerUpDuration;
            int videoActiveDuration = Math.Min(realDuration, defaultPowerUpDuration);
            int videoInactiveDuration = realDuration - videoActiveDuration;

            int videoTotalOn = 0;
            int videoTotalOff = 0;

            double moneyEarned = _model.moneyPending;

            double totalProduction = _checkoutSystem.GetCheckoutsClientPerMin();
            double parkingProduction = parkingController.GetProduction();
            // Parking throughput relative to checkout throughput, capped at 1; it scales how many
            // parking slots start occupied.
            double productionFillRate = Math.Min(parkingProduction / totalProduction, 1.0);
            float maxSlots = parkingController.TotalSlotsCount;
            int ownerSlots = (int)Math.Floor(productionFillRate * maxSlots);
            
            //People in OUT POSITION
            int peopleToServeWithVideo = (int) Math.Floor(Math.Min(totalProduction, parkingProduction * 2.0) / 60.0 * videoActiveDuration);
            _model.customersServed += peopleToServeWithVideo;

            // Each shop's budget is the number of customers it may still be paid for. The budget
            // is shared by both calls in a segment group, so customers are not counted twice;
            // beyond the cap, each shop gets a budget of one.
            var shopCustomersWithVideo = new Dictionary<string, int>();
            var shopCustomersWithoutVideo = new Dictionary<string, int>();

            foreach (var kp in _model.zones)
            {
                //We initialize to peopleToServe but we will decrease it as conditions are met. At the end we will know how many people it could serve.
                shopCustomersWithVideo[kp.Key] = peopleToServeWithVideo;
                shopCustomersWithoutVideo[kp.Key] = 1;
            }


            // Example with a cap of 7200 and 1800 boost seconds left: videoTotalOn becomes 1800
            // and videoActiveDuration becomes 5400.
            if (videoEnabledTime >= videoActiveDuration)
            {
                videoTotalOn = videoActiveDuration;
                videoActiveDuration = 0;
            }
            else
            {
                videoTotalOn = videoEnabledTime;
                videoActiveDuration -= videoTotalOn;
            }

            //Video Out effect
            if (videoEnabledTime >= realDuration)
            {
                videoTotalOff = realDuration - videoTotalOn;
                videoInactiveDuration = 0;
            }
            else if (videoEnabledTime > defaultPowerUpDuration)
            {
                videoTotalOff = videoEnabledTime - videoTotalOn;
                videoInactiveDuration -= videoTotalOff;
            }

            //Prodcutions
            if (useVideoMultiplier)
            {
                if (videoActiveDuration == 0)
                {
                    moneyEarned += CalculateProduction(videoTotalOn, shopCustomersWithVideo, true);
                }
                else if (videoTotalOn == 0)
                {
                    moneyEarned += CalculateProduction(videoActiveDuration, shopCustomersWithVideo, false);
                }
                else
                {
                    moneyEarned += CalculateProduction(videoTotalOn, shopCustomersWithVideo, true);
                    moneyEarned += CalculateProduction(videoActiveDuration, shopCustomersWithVideo, false);
                }

                if (videoInactiveDuration == 0)
                {
                    moneyEarned += CalculateProduction(videoTotalOff, shopCustomersWithoutVideo, true);
                }
                else if (videoTotalOff == 0)
                {
                    moneyEarned += CalculateProduction(videoInactiveDuration, shopCustomersWithoutVideo, false);
                }
                else
                {
                    moneyEarned += CalculateProduction(videoTotalOff, shopCustomersWithoutVideo, true);
                    moneyEarned += CalculateProduction(videoInactiveDuration, shopCustomersWithoutVideo, false);
                }
            }
            else
            {
                if (videoActiveDuration == 0)
                {
                    moneyEarned += CalculateProduction(videoTotalOn, shopCustomersWithVideo, true);
                    
                }
                else if (videoTotalOn == 0)
                {
                    moneyEarned += CalculateProduction(videoActiveDuration, shopCustomersWithVideo, false);
                }
                else
                {
                    moneyEarned += CalculateProduction(videoTotalOn, shopCustomersWithVideo, true);
                    moneyEarned += CalculateProduction(videoActiveDuration, shopCustomersWithVideo, false);
                }
            }

            // Adds the rounded parking throughput to the starting slot estimate and clamps the
            // result to the free slots. Parking is only filled when the absence stayed within the
            // cap.
            ownerSlots += (int) Math.Round(parkingProduction);
            ownerSlots = Mathf.Clamp(ownerSlots, 0, parkingController.AvailableSlotsCount);
            PopulateMarket(ownerSlots, ref moneyEarned, !useVideoMultiplier);

            return moneyEarned;
        }

        /// <summary>
        /// Mutates each built shop's first employee timer, so offline time also advances the shop's
        /// ride state. Every call reduces the shared per-shop budget it is given.
        /// </summary>
        private double CalculateProduction(float timeToProduce, Dictionary<string, int> effectiveClientLeft, bool videoActive)
        {
            double moneyProduced = 0;
            foreach (var kp in _model.zones)
            {
                var generatorModel = kp.Value;
                int clientsInShop = 0;
                if (generatorModel.isShop && generatorModel.IsBuilt)
                {
                    EmployeeModel employee = generatorModel.shopEmployees[0];
                    var employeeProductionTime = employee.timeToEndProduction;

                    var controller = _model.generatorControllers[kp.Key];
                    var rideDuration = controller.GetRideDuration(false);
                    var employeeCapacity = controller.GetClientsCapacity();
                    
                    // Completed rides come after the current ride ends. For example, 100 seconds
                    // with 10 seconds remaining and a 30-second ride give floor(90 / 30) = 3
                    // rides, a new remaining time of 90 % 30 = 0, and 12 clients at a capacity of
                    // 4.
                    int numberOfonRideCompleted = Mathf.FloorToInt((timeToProduce - employeeProductionTime) / rideDuration);
                    if (numberOfonRideCompleted <= 0)
                    {
                        employee.timeToEndProduction -= timeToProduce;
                    }
                    else
                    {
                        employee.timeToEndProduction = (timeToProduce - employeeProductionTime) % rideDuration;
                        clientsInShop += numberOfonRideCompleted * employeeCapacity;
                    }

                    // Clients are capped by the shop's remaining budget, and only those capped
                    // clients are paid at the boosted or unboosted per-client production.
                    int effectiveClients = Math.Min(clientsInShop, effectiveClientLeft[kp.Key]);
                    effectiveClientLeft[kp.Key] -= effectiveClients;

                    double currentProduction = 0;
                    if (videoActive)
                    {
                        currentProduction = generatorModel.GetCurrentProductionWithVideo();
                    }
                    else
                    {
                        currentProduction = generatorModel.GetCurrentProductionWithNoVideo();
                    }

                    double moneyProducedForShop = effectiveClients * currentProduction;
                    moneyProduced += moneyProducedForShop;
                }
            }

            return moneyProduced;
        }

        /// <summary>
        /// In the first phase, up to 60% of the clients go straight into shop and toilet queues.
        /// The second phase puts parked cars whose people go to a checkout or to the waiting zone.
        /// For example, 10 clients allow 6 direct placements.
        /// </summary>
        private void PopulateMarket(int clientsToPlace, ref double moneyEarned, bool populateParking = true)
        {
            //dejamos el ~60% directamente yendo a tiendas, sino pasaran demasiadas peoples por las cajas que quedan en circulo
            bool hasPlacedSomething = true;
            var maxPlaceBeforeParking = Mathf.FloorToInt(clientsToPlace * 0.6f);
            var clientsAlreadyPlaced = 0;
            // Repeats passes over all zones until the share is reached or a full pass places
            // nobody. Because whole cars are counted, the placed count can overshoot the share.
            while (clientsAlreadyPlaced < maxPlaceBeforeParking && hasPlacedSomething)
            {
                hasPlacedSomething = false;
                foreach (var kp in _model.zones)
                {
                    var zoneModel = kp.Value;
                    if (zoneModel.isShop && zoneModel.IsBuilt)
                    {
                        if (zoneModel.peopleQueue.Count < zoneModel.ShopQueueMaxLenght)
                        {
                            var slotsAvailable = zoneModel.ShopQueueMaxLenght - zoneModel.peopleQueue.Count;
                            // Each car carries a random number of people from the parking
                            // controller, capped by the shop's free queue slots.
                            var peopleAmount = Math.Min(parkingController.CalculateRandomPeopleAmount(),
                                slotsAvailable);
                            var peopleControllers = CreateNewCarWithPeopleParked(peopleAmount);
                            var controller = _model.generatorControllers[kp.Key];
                            foreach (var people in peopleControllers)
                            {
                                controller.GoToShopNow(people);
                                clientsAlreadyPlaced++;
                            }
                            
                            hasPlacedSomething = true;
                        }
                    }
                    else if (zoneModel.isToilet && zoneModel.IsBuilt && zoneModel.peopleQueue.Count < zoneModel.MaxQueue && UnityEngine.Random.Range(0,100) < 20)
                    {
                        var slotsAvailable = zoneModel.ShopQueueMaxLenght - zoneModel.peopleQueue.Count;
                        var peopleAmount = Math.Min(parkingController.CalculateRandomPeopleAmount(),
                            slotsAvailable);
                        var peopleControllers = CreateNewCarWithPeopleParked(peopleAmount);
                        var controller = (ToiletController)_model.generatorControllers[kp.Key];
                        foreach (var people in peopleControllers)
                        {
                            controller.ComeToQueueNow(people);
                            clientsAlreadyPlaced++;
                        }
                            
                        hasPlacedSomething = true;
                    }

                    if (clientsAlreadyPlaced >= maxPlaceBeforeParking)
                    {
                        //we broke because max is already placed, lets break in parents to end while
                        break;
                    }
                }
            }

            clientsToPlace -= clientsAlreadyPlaced;

            List<CheckoutController> availableCheckouts = new List<CheckoutController>();
            List<GeneratorModel> shopGenerators = new List<GeneratorModel>();

            foreach (var kp in _model.zones)
            {
                var model = kp.Value;
                if (model.isCheckout && model.IsBuilt)
                {
                    var controller = (CheckoutController) _model.generatorControllers[kp.Key];
                    availableCheckouts.Add(controller);
                }
                else if (model.isShop && model.IsBuilt)
                {
                    shopGenerators.Add(model);
                }
            }

            // Each remaining client adds one parked car of two people, and the loop stops once the
            // parking has no free slot.
            if (populateParking && IsCarSpawnEnabled)
            {
                //If there is actually no place in parking(All full slots) we should not even they're trying to park
                for (int i = 0; i < clientsToPlace; i++)
                {
                    if (!parkingController.HasAvailableSlot)
                    {
                        break;
                    }
                    
                    var peopleControllers = CreateNewCarWithPeopleParked(2);
                    foreach (var people in peopleControllers)
                    {
                        foreach (var shop in shopGenerators)
                        {
                            int everyManyPeople = 100;
                            if (shop.bitId > everyManyPeople)
                            {
                                break;
                            }
                        }
                        
                        // People with no visited zones have a 40 of 100 chance to queue at the
                        // checkout chosen by i modulo the checkout count. Everyone else is
                        // teleported into the waiting zone.
                        if (people.GetZonesVisited() == 0 && UnityEngine.Random.Range(0,100) < 40)
                        {
                            var index = i % availableCheckouts.Count;
                            if (availableCheckouts[index].CanPlaceNew())
                            {
                                availableCheckouts[index].SetPeopleOnQueue(people);
                                continue;
                            }
                            else
                            {
                                EnterWaitZone(people.GetId());
                                people.TeleportToWaitZone();
                                continue;
                            }
                        }
                        else
                        {
                            EnterWaitZone(people.GetId());
                            people.TeleportToWaitZone();
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Order of steps: the served counter, then crediting the person's value through AddMoney
        /// before PayInCheckout runs, then moving the person to the waiting zone.
        /// </summary>
        public void Checkout(int peopleId)
        {
            _model.customersServed++;
            AddMoney(peopleId);
            PeopleSystem.PayInCheckout(peopleId);
            EnterWaitZone(peopleId);
        }

        public void ExitMarket(int peopleId)
        {
            PeopleSystem.ExitMarket(peopleId);
        }

        public void EnterToMarket(int id)
        {
            EnterMarket(id);
        }

        /// <summary>
        /// Fills a new normal car with freshly created clients and starts its parking before
        /// returning the car.
        /// </summary>
        public CarController CreateNormalCarWithPeople(int peopleAmount = 1)
        {
            var result = new List<PeopleController>();

            var carController = _carSystem.CreateNormalCar();
            for (int i = 0; i < peopleAmount; i++)
            {
                var peopleController = PeopleSystem.CreateNormalClient();
                carController.AddPeople(peopleController);
                result.Add(peopleController);
            }

            carController.StartParking();
            return carController;
        }

        /// <summary>
        /// Same as CreateNormalCarWithPeople but with a VIP car and VIP clients.
        /// </summary>
        public CarVIPController CreateVIPCarWithPeople(int peopleAmount = 1)
        {
            var result = new List<PeopleController>();

            var carController = _carSystem.CreateVipCar();
            for (int i = 0; i < peopleAmount; i++)
            {
                var peopleController = PeopleSystem.CreateVIPClient();
                carController.AddPeople(peopleController);
                result.Add(peopleController);
            }

            carController.StartParking();
            return carController;
        }

        /// <summary>
        /// Forces the car straight into its parked state and returns the people list held on the
        /// car's model.
        /// </summary>
        public List<PeopleController> CreateNewCarWithPeopleParked(int peopleAmount = 1)
        {
            var carController = CreateNormalCarWithPeople(peopleAmount);
            carController.ForceParked();
            return carController.Model.peopleInside;
        }

        /// <summary>
        /// Adds value to the person through PeopleSystem and, unless told otherwise, sends them to
        /// the waiting zone.
        /// </summary>
        public void PeopleDispatched(int id, double value, bool goToWaitingZone = true)
        {
            PeopleSystem.AddValueTo(id, value);

            if (goToWaitingZone)
            {
                EnterWaitZone(id);
            }
        }

        public void ForceExitWaitingZone(int id)
        {
            PeopleSystem.ForceExitWaiting(id);
        }

        public void ForceExitWaitingWCZone(int id)
        {
            PeopleSystem.ForceExitWaitingWC(id);
        }


        /// <summary>
        /// Does nothing while a previous evolution is still pending. It charges nothing here, and
        /// evolutionMultiplier is only recomputed in Init.
        /// </summary>
        public void BuyEvolution(int evolutionIndex)
        {
            if (_model.readyToEvolve)
            {
                return;
            }
            
            _model.evolution = evolutionIndex;
            _model.readyToEvolve = true;

            // Unlocks EVOLUTION_1 through the new level, including any levels that were skipped.
            for (int i = 1; i <= _model.evolution; i++)
            {
                SendAchievementIfNotUnlocked("EVOLUTION_" + i);
            }

            MessageBus.Notify(new MarketEvolvedEvent(_model.evolution));
        }

        /// <summary>
        /// Resets each controller and returns it to the pool. The dictionary is replaced after the
        /// loop, so enumeration is not disturbed, and RefreshGeneratorControllers can rebuild it
        /// afterwards.
        /// </summary>
        public void DeleteAllGenerators()
        {
            foreach (var controller in _model.generatorControllers.Values)
            {
                controller.Reset();
                _gameplayPool.unloadObject(controller.gameObject);
            }

            _model.generatorControllers = new Dictionary<string, GeneratorControllerBase>();
            _checkoutSystem.RemoveAllCheckouts();
        }

        private void PlayRandomCheckout()
        {
            // Range(0,100) yields 0 to 99, so a roll of 5 or less picks the happy clip 6 times in
            // 100. Range(1,5) picks a suffix from 1 to 4.
            string key = UnityEngine.Random.Range(0,100) <= 5 ? $"happy_client_" : "cash_register_";
            int value = UnityEngine.Random.Range(1, 5);

            _audioSystem.Play($"{key}{value}");
        }

        private void SendAchievementIfNotUnlocked(string id)
        {
            if (!_achievementSystem.IsUnlocked(id))
            {
                _achievementSystem.Unlock(id);
            }
        }

        /// <summary>
        /// One-time purchase: the money check comes before the ownership check, and either failure
        /// returns false with nothing changed. Cameras and security refresh the same security
        /// visual.
        /// </summary>
        public bool BuyParkingCameras()
        {
            var parkingModel = _model.zones["PARKING"];
            var camerasPrice = parkingModel.GetCamerasPrice;
            if (_model.money < camerasPrice)
            {
                return false;
            }

            if (parkingModel.camerasBought >= 1)
            {
                return false;
            }

            parkingModel.camerasBought = 1;
            _model.money -= camerasPrice;
            parkingController.RefreshSecurityVisual();

            return true;
        }

        public bool BuyParkingSecurity()
        {
            var parkingModel = _model.zones["PARKING"];
            var securityPrice = parkingModel.GetSecurityPrice;
            if (_model.money < securityPrice)
            {
                return false;
            }

            if (parkingModel.securityBought >= 1)
            {
                return false;
            }

            parkingModel.securityBought = 1;
            _model.money -= securityPrice;
            parkingController.RefreshSecurityVisual();

            return true;
        }

        /// <summary>
        /// Builds a new list of built shops on each call.
        /// </summary>
        public List<GeneratorModel> GetShopsBuilt()
        {
            var result = new List<GeneratorModel>();
            foreach (var kp in _model.zones)
            {
                var model = kp.Value;
                if (model.isShop && model.IsBuilt)
                {
                    result.Add(model);
                }
            }

            return result;
        }

        /// <summary>
        /// Averages the parking rating, one rating per built shop or toilet, and one combined
        /// security rating. For example, (4 + 3 + 5 + 2) / 4 = 3.5. "SECURITY1" must exist because
        /// its max-rating points are read without a null check.
        /// </summary>
        public float GetGeneralRating()
        {
            float parkingRating = parkingController.GetParkingRating();

            float totalRate = 1f;
            string zoneID = "SECURITY";
            int currentSecurityPolesLevel = 0;
            int maxSecurityPolesEmployment = 0;
            int securityPolesEmployed = 0;
            int maxSecurityPolesAmount = _model.MaxCashiers;
            GeneratorModel generator = GetGeneratorModel($"{zoneID}{1}");
            int pointsForMaxRating = generator.GetPointsForMaxRating(_model.evolution);
            foreach (var kp in _model.zones)
            {
                var model = kp.Value;
                if (model.isShop || model.isToilet)
                {
                    if (!model.IsBuilt)
                    {
                        continue;
                    }

                    parkingRating += ShopRatingSystem.CalculateRating(model);
                    totalRate += 1;
                }
            }

            
            

            // Checks SECURITY1 up to SECURITY{MaxCashiers}, summing MaxLevel over those that exist
            // and counting built ones along with their levels.
            for (int i = 1; i <= maxSecurityPolesAmount; i++)
            {
                generator = GetGeneratorModel($"{zoneID}{i}");
                if (generator != null)
                {
                    maxSecurityPolesEmployment += generator.MaxLevel;
                    if (generator.IsBuilt)
                    {
                        securityPolesEmployed++;
                        currentSecurityPolesLevel += generator.level;
                    }
                }
                
            }

            // Both counts are reduced by one before being passed on, so no built security zone
            // gives -1.
            var totalFullyOccupitedPositions = securityPolesEmployed - 1;
            var maxFullyOccupitedPositions = maxSecurityPolesAmount - 1;
            
            parkingRating += ShopRatingSystem.CalculateRating(currentSecurityPolesLevel, securityPolesEmployed, totalFullyOccupitedPositions, maxSecurityPolesEmployment, maxSecurityPolesAmount, maxFullyOccupitedPositions, pointsForMaxRating);
            totalRate += 1;

            return parkingRating / totalRate;
        }

        /// <summary>
        /// Adds to an existing statistic or creates it. Active quests are refreshed on every call,
        /// including every AddMoneyAmount.
        /// </summary>
        public void AddToStatistic(string statName, double newValue)
        {
            if (!_model.statistics.ContainsKey(statName))
            {
                _model.statistics.Add(statName, newValue);
            }
            else
            {
                _model.statistics[statName] += newValue;
            }

            _questController.RefreshActiveQuestsProgress();
        }

        /// <summary>
        /// Overwrites rather than adds, then refreshes quest progress.
        /// </summary>
        public void SetStatistic(string statName, double absoluteValue)
        {
            if (!_model.statistics.ContainsKey(statName))
            {
                _model.statistics.Add(statName, absoluteValue);
            }
            else
            {
                _model.statistics[statName] = absoluteValue;
            }

            _questController.RefreshActiveQuestsProgress();
        }

        /// <summary>
        /// Returns defaultValue when the statistic has never been recorded.
        /// </summary>
        public double GetStatistic(string statName, double defaultValue = 0)
        {
            if (_model.statistics.ContainsKey(statName))
            {
                return _model.statistics[statName];
            }

            return defaultValue;
        }

        #region Manager Notifications

        public void ShowManagerNotification()
        {
            // Unity's overloaded equality also treats a destroyed view as null here.
            if(_view == null)
                return;
            _view.ShowManagerNotification();
        }

        public void HideManagerNotification()
        {
            if(_view == null)
                return;
            _view.HideManagerNotification();
        }



        #endregion
        
    }
}
