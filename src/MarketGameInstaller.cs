/*
 * Registers the game's services with the Zenject container: framework services and interface
 * implementations, the models, scene components found in the hierarchy, plain systems the
 * container constructs, runtime factories for cars and people, and factories for server calls.
 * Nearly every binding is a single shared instance created on first request. The kernel receives
 * its start tasks through a settings object built here, and the installer ends by resolving the
 * notification system so it can register the game's reminder generator.
 */
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Frameworks.Achievements.Systems;
using Zaltanix.Frameworks.Assertion.Systems;
using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.LocalNotification;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Marketing;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.PathFinding;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.Selection;
using Zaltanix.IdleMarket.ShopRating;
using Zaltanix.IdleMarket.Toilets;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.IdleMarket.VIP;
using Zaltanix.IdleMarket.VIP.Calls;
using Zaltanix.Messaging;
using Zaltanix.UnitWalk;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.controllers;
using zaltanix.gacha;
using zaltanix.inapp;
using zaltanix.input;
using zaltanix.kernel;
using zaltanix.localpushnotification;
using zaltanix.video;
using Zenject;

namespace Zaltanix.IdleMarket
{
    /// <summary>
    /// The game's composition root, installed by the "Market - Game" scene's context: binds the
    /// scene's systems, the models, the factories and server calls, and gives the kernel its start
    /// tasks (log in, load the save, start the game).
    /// </summary>
    public class MarketGameInstaller : MonoInstaller
    {
        /// <summary>
        /// Bindings are lazy, so their order does not matter. The final Resolve is the exception:
        /// LocalPushNotificationSystem and all it depends on must be bound before that statement.
        /// </summary>
        public override void InstallBindings()
        {
            // The maker's framework services.
            Container.BindInterfacesAndSelfTo<MessageBus>().AsSingle();
            Container.Bind<CoreServerSettings>().AsSingle();
            Container.Bind<ServerTimeController>().AsSingle();
            // Bound under the "localplayer" id, so only injection points that name this id receive
            // it.
            Container.Bind<UserModel>().WithId("localplayer").AsSingle();
            Container.Bind<UserController>().AsSingle();
            Container.Bind<CallFactory>().AsSingle();
            Container.Bind<AudioSystem>().AsSingle();
            Container.Bind<VideoAdSystem>().AsSingle();
            // AsTransient gives each consumer its own player instead of a shared one.
            Container.Bind<RewardedVideoPlayer>().AsTransient();
            Container.Bind<InAppSystem>().AsSingle();
            Container.Bind<NativeInAppSystem>().AsSingle();
            Container.Bind<GachaSpinSystem>().AsSingle();
            Container.Bind<GameSettings>().AsSingle();
            Container.Bind<LocalNotificationDevice>().AsSingle();
            Container.Bind<LocalPushNotificationSystem>().AsSingle();
            // Consumers ask for the interface, as MarketAnalytics does with IAnalyticsProvider,
            // and get the implementation bound here.
            Container.Bind<IAnalyticsProvider>().To<AnalyticsProvider>().AsSingle();
            Container.Bind<IAssetProvider>().To<ResourcesAssetProvider>().AsSingle();
            Container.Bind<IColorLibrary>().To<ColorLibrary>().AsSingle();
            Container.Bind<IAssertionSystem>().To<AssertionSystem>().AsSingle();
            Container.Bind<IAchievementSystem>().To<AchievementSystem>().AsSingle();
            Container.Bind<IWarehouse<Quest>>().To<Warehouse<Quest>>().AsSingle();
            Container.Bind<IWarehouse<QuestGroup>>().To<Warehouse<QuestGroup>>().AsSingle();
            // FromComponentInHierarchy uses a component already in the scene rather than creating
            // one.
            Container.Bind<FilteredInputModule>().FromComponentInHierarchy().AsSingle();

            // Models.
            Container.BindInterfacesAndSelfTo<MarketGameStaticModel>().AsSingle();
            // Like the user model, it is reachable only through the "localplayer" id.
            Container.BindInterfacesAndSelfTo<MarketGameDynamicModel>().WithId("localplayer").AsSingle();
            // A single shared instance of the research state, so everything injected with it reads
            // the same multipliers.
            Container.Bind<PremiumResearchRuntimeModel>().AsSingle();

            // The scene's systems.
            Container.Bind<GameplaySystem>().FromComponentInHierarchy().AsSingle();
            // These systems must already exist as components in the scene; the container finds
            // them instead of building new ones.
            Container.Bind<MarketSystem>().FromComponentInHierarchy().AsSingle();
            Container.Bind<CheckoutSystem>().FromComponentInHierarchy().AsSingle();
            Container.Bind<UISystem>().FromComponentInHierarchy().AsSingle();
            Container.Bind<TutorialSystem>().FromComponentInHierarchy().AsSingle();
            // The pool must be requested with the "gameplay" id.
            Container.Bind<GameObjectPool>().WithId("gameplay").FromComponentInHierarchy().AsSingle();
            Container.Bind<GachaShopCamera>().FromComponentInHierarchy().AsSingle();
            Container.Bind<EpicResearchCamera>().FromComponentInHierarchy().AsSingle();

            // The game's plain systems.
            Container.Bind<SaveSystem>().AsSingle();
            // Plain classes created by the container, which fills their injected fields, such as
            // those MarketAnalytics marks with [Inject].
            Container.Bind<PeopleSystem>().AsSingle();
            Container.Bind<VIPSystem>().AsSingle();
            Container.Bind<CarSystem>().AsSingle();
            Container.Bind<SelectSystem>().AsSingle();
            Container.Bind<BoostersSystem>().AsSingle();
            Container.Bind<MoneyVanSystem>().AsSingle();
            Container.Bind<MarketingSystem>().AsSingle();
            Container.Bind<MarketAnalytics>().AsSingle();
            Container.Bind<UnitWalkSystem>().AsSingle();
            Container.Bind<PathFindingSystem>().AsSingle();
            Container.Bind<PremiumResearchController>().AsSingle();
            Container.Bind<QuestController>().AsSingle();
            Container.Bind<ReviewSystem>().AsSingle();
            Container.Bind<ToiletSystem>().AsSingle();

            // Factories and server calls.
            Container.BindFactory<CarModel, CarView, CarController, CarController.Factory>();
            // Lets code create a controller at runtime from a model and a view, with the container
            // injecting the rest.
            Container.BindFactory<CarModel, CarVIPView, CarVIPController, CarVIPController.Factory>();
            Container.BindFactory<PeopleModel, PeopleView, PeopleController, PeopleController.Factory>();
            // Server-call factories are bound as plain singletons rather than through BindFactory.
            Container.Bind<CallSaveData.Factory>().AsSingle();
            Container.Bind<CallLoadData.Factory>().AsSingle();
            Container.Bind<CallCalculateVIPGems.Factory>().AsSingle();
            Container.Bind<CallVIPGemsClaim.Factory>().AsSingle();

            // The kernel logs in, loads the save, then starts the game.
            var kernelSettings = new KernelSettings();
            kernelSettings.tasks.Add(new TaskLogin());
            kernelSettings.tasks.Add(new TaskLoadSave());
            kernelSettings.tasks.Add(new TaskStartGame());
            // FromInstance hands the kernel this exact settings object with its task list, rather
            // than one the container would create empty.
            Container.Bind<KernelSettings>().FromInstance(kernelSettings);
            // The kernel is a single instance, so the start tasks run through one shared kernel.
            Container.Bind<Kernel>().AsSingle();

            // The game's reminders, collected when it goes to background.
            Container.Resolve<LocalPushNotificationSystem>().Register(Container.Instantiate<MarketLocalNotificationGenerator>());
        }
    }
}
