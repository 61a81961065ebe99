using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using Zenject;
using zaltanix.input;
using zaltanix.kernel;
using Zaltanix.IdleMarket;
using Zaltanix.IdleMarket.BuildAnimation;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.Evolution;
using Zaltanix.IdleMarket.Gacha;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Parking;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Toilets;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Evolution;
using Zaltanix.IdleMarket.UI.GeneralManager;
using Zaltanix.IdleMarket.UI.Widgets;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.IdleMarket.VIP;

namespace IdleMarket.Example
{
    /// <summary>
    /// Plays the Unity player's part: registers the prefabs that the game loads by name, builds the
    /// "Market - Game" scene's objects in their plainest form, runs the scene's installers as a
    /// SceneContext would, starts the kernel and ticks frames. Art is left blank.
    /// </summary>
    public partial class GameHost
    {
        public const string GameScene = "Market - Game";
        public const float FrameTime = 1f / 30f;

        /// <summary>The scene's singletons, one object each, in the order they are created.</summary>
        private static readonly Type[] SceneTypes =
        {
            typeof(GameObjectPool), typeof(FilteredInputModule), typeof(GameplaySystem), typeof(MarketSystem),
            typeof(MarketView), typeof(CheckoutSystem), typeof(TutorialSystem), typeof(UISystem),
            typeof(PopupsSystem), typeof(EvolutionMenu), typeof(PrestigeMenu), typeof(GachaOpeningMenu),
            typeof(EvolutionAnimationMenu), typeof(GeneralManagerMenu), typeof(EvolutionAnimationController),
            typeof(GachaAnimationController), typeof(CameraMovementController), typeof(MarketVisualFeedbackSystem),
            typeof(BuildAnimationController), typeof(Timer), typeof(UIEffects), typeof(EmployeeProgressSystemSprites),
            typeof(GachaShopCamera), typeof(EpicResearchCamera),
            typeof(InitializeAnalytics), typeof(InitializeFacebook), typeof(iPadCanvasScaler),
        };

        private readonly List<GameObject> _roots = new List<GameObject>();

        public DiContainer Container { get; private set; }
        public GameplaySystem Gameplay => Container.Resolve<GameplaySystem>();
        public MarketSystem Market => Container.Resolve<MarketSystem>();
        public MarketModel Model => Market.GetModel();
        public bool Started => Container != null && Container.Resolve<Kernel>().IsFinished;

        /// <summary>Builds the scene, starts the kernel and ticks until its tasks are done.</summary>
        public void Start()
        {
            Engine.Reset();
            RegisterPrefabs();
            SceneManager.sceneLoaded += OnSceneLoaded;
            try
            {
                SceneManager.LoadSceneAsync(GameScene, LoadSceneMode.Single);
            }
            finally
            {
                SceneManager.sceneLoaded -= OnSceneLoaded;
            }
            Container.Resolve<Kernel>().Run();
            for (int i = 0; i < 300 && !Started; i++)
            {
                Engine.Tick(FrameTime);
            }
            // The first frame of play, where the start's tweens (the popups' background hiding) run.
            Engine.Tick(FrameTime);
        }

        public void Advance(float seconds)
        {
            for (float t = 0; t < seconds; t += FrameTime)
            {
                Engine.Tick(FrameTime);
            }
        }

        /// <summary>Presses the active button with this name; false when there is none or it is covered.</summary>
        public bool Press(string name)
        {
            Button button = UnityEngine.Object.FindObjectsOfType<Button>()
                .FirstOrDefault(b => string.Equals(b.name, name, StringComparison.OrdinalIgnoreCase) && !IsCovered(b.gameObject));
            if (button == null)
            {
                return false;
            }
            Engine.Tap(button.gameObject);
            Engine.Tick(FrameTime);
            return true;
        }

        /// <summary>Taps the active object with this name; false when there is none or it is covered.</summary>
        public bool Tap(string name)
        {
            GameObject target = GameObject.Find(name);
            if (target == null || IsCovered(target))
            {
                return false;
            }
            Engine.Tap(target);
            Engine.Tick(FrameTime);
            return true;
        }

        /// <summary>What a player would read: the market's figures, the zones, and every visible label.</summary>
        public string Screen()
        {
            var text = new StringBuilder();
            MarketModel model = Model;
            text.AppendLine($"money {model.money:0.##}  served {model.customersServed}  cars {UnityEngine.Object.FindObjectsOfType<CarView>().Length}  evolution {model.evolution}  running {Gameplay.IsRunning}");
            foreach (var zone in model.zones.Values.Where(z => z.level > 0))
            {
                text.AppendLine($"zone {zone.id} level {zone.level} employees {zone.TotalEmployees}{(zone.IsBoosted ? " boosted" : "")}");
            }
            foreach (TMP_Text label in UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(l => !string.IsNullOrEmpty(l.text)))
            {
                text.AppendLine($"{label.name}: {label.text}");
            }
            foreach (var popup in UnityEngine.Object.FindObjectsOfType<Zaltanix.IdleMarket.UI.Popups.MarketPopup>().Where(p => p.IsVisible))
            {
                text.AppendLine("popup " + popup.GetType().Name);
            }
            text.Append("buttons: ").AppendLine(string.Join(", ", UnityEngine.Object.FindObjectsOfType<Button>()
                .Where(b => b.interactable && !IsCovered(b.gameObject)).Select(b => b.name).Distinct()));
            return text.ToString();
        }

        /// <summary>
        /// While the popups' background is shown, it blocks raycasts: on a device it takes any
        /// touch that is not on the open popup, the only thing drawn above it.
        /// </summary>
        private bool IsCovered(GameObject target)
        {
            Transform background = Container.Resolve<UISystem>().Popups.transform.Find("background");
            return background != null && background.gameObject.activeInHierarchy && background.GetComponent<CanvasGroup>().blocksRaycasts
                && !UnityEngine.Object.FindObjectsOfType<Zaltanix.IdleMarket.UI.Popups.MarketPopup>()
                    .Any(popup => popup.IsVisible && target.transform.IsChildOf(popup.transform));
        }

        /// <summary>
        /// Sends the application's pause, lets this many seconds pass on the server's clock, then
        /// sends its resume, as the player does on leaving the game and coming back.
        /// </summary>
        public void Background(double seconds)
        {
            Engine.SendApplicationPause(true);
            zaltanix.coreserver.controllers.ServerTimeController.OffsetSeconds += seconds;
            Engine.SendApplicationPause(false);
            Engine.Tick(FrameTime);
        }

        /// <summary>Sends the application's pause and quit, as the player does on closing.</summary>
        public void Quit()
        {
            Engine.SendApplicationPause(true);
            Engine.SendApplicationQuit();
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            var builder = new SceneBuilder(false);
            foreach (Type type in SceneTypes)
            {
                _roots.Add(builder.AddSingleton(type).gameObject);
            }
            foreach (GameObject root in _roots)
            {
                builder.FillAll(root);
            }
            GameObject context = builder.NewObject("SceneContext");
            var installers = new MonoInstaller[] { context.AddComponent<MarketGameInstaller>(), context.AddComponent<DiPremiumResearchesInstaller>() };
            Container = new DiContainer();
            foreach (MonoInstaller installer in installers)
            {
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (GameObject root in _roots)
            {
                Container.InjectGameObject(root);
            }
            _handlers = builder.NewObject("Handlers").transform;
            WireHandlers();
        }

        private Transform _handlers;

        /// <summary>
        /// A named scene button wired to a public handler, as the editor wires the zones' and
        /// menus' buttons to the game's handlers.
        /// </summary>
        private Button AddButton(string name, Action onClick)
        {
            var go = new GameObject(name);
            go.transform.SetParent(_handlers, false);
            var button = go.AddComponent<Button>();
            button.onClick.AddListener(() => onClick());
            return button;
        }

        private static void RegisterPrefabs()
        {
            var builder = new SceneBuilder(true);
            Register(builder, "Pool/GeneratorController", typeof(GeneratorController), typeof(GeneratorView));
            Register(builder, "Pool/CheckoutController", typeof(CheckoutController), typeof(GeneratorView), typeof(AudioSource));
            Register(builder, "Pool/ToiletController", typeof(ToiletController), typeof(GeneratorView));
            GameObject parking = Register(builder, "Pool/ParkingController", typeof(ParkingController), typeof(GeneratorView));
            Link(parking.GetComponent<ParkingController>(), "_undergroundSlotsCount", 4);
            foreach (GameObject people in new[] { Register(builder, "Pool/PeopleView", typeof(PeopleView)), Register(builder, "Pool/PeopleVIPView", typeof(PeopleVIPView)) })
            {
                // The man that walks is the visual that is shown, seated and moved.
                Link(people.GetComponent<PeopleView>(), "_visualMan", people.GetComponentInChildren<Man>().transform);
            }
            Register(builder, "Pool/CarView", typeof(CarView), typeof(CarAnimatorBinder));
            Register(builder, "Pool/CarVIPView", typeof(CarVIPView), typeof(CarAnimatorBinder));
            Register(builder, "Pool/VIPHelicopter", typeof(VIPHelicopter));
            Register(builder, "Pool/ProgressWidgetSprite", typeof(EmployeeProgressWidgetSprite));
            foreach (string particle in new[] { "FX_Cash", "FX_Warning1", "FX_Warning2", "FX_Warning3", "FX_respawnFromCabin" })
            {
                Register(builder, "Pool/" + particle, typeof(ParticlePooleable));
            }
            var staticModel = new MarketGameStaticModel();
            foreach (GeneratorStaticModel generator in staticModel.Generators)
            {
                for (int i = 0; i < generator.prefab_levels.Length; i++)
                {
                    GameObject level = Register(builder, "ThemePark/" + generator.prefab + "_" + i, typeof(GeneratorVisualModel));
                    // No ride animation: a ride lasts 10 s per turn.
                    level.GetComponent<GeneratorVisualModel>().amusementAnimations.Clear();
                }
            }
            foreach (int shops in new[] { 3, 5 })
            {
                GameObject island = builder.NewObject("island_" + shops);
                var visual = island.AddComponent<MarketVisualModel>();
                visual.zoneAnchors = staticModel.Generators.Select(g => builder.NewObject(g.id, island.transform).transform).ToArray();
                builder.FillAll(island);
                // Checkouts in a row past the entry, the other zones behind them, the waiting zone behind those.
                int checkouts = 0, zones = 0;
                foreach (Transform anchor in visual.zoneAnchors)
                {
                    anchor.localPosition = anchor.name.StartsWith("SECURITY")
                        ? new Vector3(checkouts++ * 6f - 9f, 0f, 8f) : new Vector3(zones++ * 8f - 24f, 0f, 16f);
                }
                visual.checkoutWaitZone.transform.localPosition = new Vector3(0f, 0f, 3f);
                visual.checkoutWaitZone.size = new Vector3(6f, 1f, 2f);
                visual.waitingZones = new BoxCollider[0];
                visual.waitZone.transform.localPosition = new Vector3(0f, 0f, 26f);
                visual.waitZone.size = new Vector3(10f, 1f, 4f);
                Resources.Register("ThemePark/island/island_" + shops, island);
            }
        }

        /// <summary>Sets a serialized reference as the editor links it in a prefab.</summary>
        private static void Link(Component component, string field, object value)
        {
            for (Type type = component.GetType(); ; type = type.BaseType)
            {
                FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (info != null)
                {
                    info.SetValue(component, value);
                    return;
                }
            }
        }

        private static GameObject Register(SceneBuilder builder, string path, params Type[] types)
        {
            GameObject prefab = builder.NewObject(path.Substring(path.LastIndexOf('/') + 1));
            foreach (Type type in types)
            {
                prefab.AddComponent(type);
            }
            builder.FillAll(prefab);
            Resources.Register(path, prefab);
            return prefab;
        }
    }
}
