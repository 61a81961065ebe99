using DG.Tweening;
using TMPro;
using UnityEngine;
using zaltanix.corebase.user;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI.Evolution;
using Zaltanix.IdleMarket.UI.GeneralManager;
using Zaltanix.IdleMarket.UI.Widgets;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.Messaging;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    /// <summary>
    /// Entry point of the game's UI: the header with money and gems, the main menu, one open menu
    /// at a time, the prestige overlay, popups, reward effects and the employees' progress widgets.
    /// </summary>
    public class UISystem : MonoBehaviour
    {
        [Header("Header and main menu")]
        [SerializeField] private CanvasGroup _header;
        [SerializeField] private TextMeshProUGUI _moneyLabel;
        [SerializeField] private TextMeshProUGUI _gemsLabel;
        [SerializeField] private CanvasGroup _mainMenu;
        [SerializeField] private QuestsPanel _questsPanel;

        [Header("Menus")]
        [SerializeField] private ShopMenu _shopMenu;
        [SerializeField] private CollectionMenu _collectionMenu;
        [SerializeField] private EvolutionMenu _evolutionMenu;
        [SerializeField] private PrestigeMenu _prestigeMenu;
        [SerializeField] private GeneralManagerMenu _generalManagerMenu;

        [Header("Systems")]
        [SerializeField] private PopupsSystem _popups;
        [SerializeField] private UIEffects _effects;
        [SerializeField] private EmployeeProgressSystemSprites _employeesProgressSystem;
        [SerializeField] private CanvasGroup _progressWidgets;
        [SerializeField] private CameraMovementController _worldCameraMovement;

        [Inject] private MarketSystem _marketSystem;
        [Inject] private IMessageBus _messageBus;
        [Inject(Id = "localplayer")] private UserModel _userModel;

        private bool _isInitialized;
        private MarketMenu _currentMenu;

        public PopupsSystem Popups => _popups;

        public UIEffects Effects => _effects;

        public IEmployeesProgressSystem EmployeesProgressSystem => _employeesProgressSystem;

        public CameraMovementController WorldCameraMovement => _worldCameraMovement;

        public bool HasPopupVisible => _popups.HasPopupVisible;

        /// <summary>
        /// Runs again after each evolution: popups and progress widgets are reset every time, the
        /// menus are initialized and closed only the first time.
        /// </summary>
        public void Initialize()
        {
            _popups.Initialize();
            _employeesProgressSystem.Initialize();

            if (_isInitialized)
            {
                return;
            }

            _questsPanel.Initialize();
            foreach (var menu in new MarketMenu[] { _shopMenu, _collectionMenu, _evolutionMenu, _prestigeMenu, _generalManagerMenu })
            {
                menu.Initialize();
                menu.gameObject.SetActive(false);
            }
            _isInitialized = true;
        }

        /// <summary>
        /// Keeps the header counters up to date.
        /// </summary>
        public void Tick(float deltaTime)
        {
            _moneyLabel.text = _marketSystem.GetMoney().ToShortUnitWithUnits();
            _gemsLabel.text = _userModel.resources["gems"].Value.ToString();
            _questsPanel.Refresh();
        }

        /// <summary>
        /// Closes the current menu, then opens this one and gives it the focus.
        /// </summary>
        public void ShowMenu(MarketMenu menu, float duration = 0.2f)
        {
            if (_currentMenu == menu)
            {
                return;
            }
            HideCurrentMenu(duration);

            _currentMenu = menu;
            menu.gameObject.SetActive(true);
            menu.ShowAnimated(duration);
            menu.SubscribeToEvents();
            menu.GetFocus();
            _messageBus.Notify(new MenuOpentEvent(menu));
        }

        public void ShowShopMenu()
        {
            ShowMenu(_shopMenu);
        }

        /// <summary>
        /// Does nothing when no menu is open. The menu is deactivated when its hide animation ends,
        /// unless it was opened again meanwhile.
        /// </summary>
        public void HideCurrentMenu(float duration = 0.2f)
        {
            if (_currentMenu == null)
            {
                return;
            }

            var menu = _currentMenu;
            _currentMenu = null;
            menu.UnSubscribeToEvents();
            menu.HideAnimated(duration).OnComplete(() => { if (_currentMenu != menu) menu.gameObject.SetActive(false); });
            _messageBus.Notify(new MenuClosedEvent(menu));
        }

        public EvolutionMenu GetEvolutionMenu()
        {
            return _evolutionMenu;
        }

        /// <summary>
        /// Overlay announcing the new evolution; it does not replace the current menu.
        /// </summary>
        public void ShowPrestigeMenu(float duration)
        {
            _prestigeMenu.gameObject.SetActive(true);
            _prestigeMenu.ShowAnimated(duration);
        }

        public void HidePrestigeMenu(float duration)
        {
            _prestigeMenu.HideAnimated(duration).OnComplete(() => _prestigeMenu.gameObject.SetActive(false));
        }

        public void ShowHeader(float duration = 0.2f)
        {
            UIAnimations.ShowGroupFadeIn(_header, duration);
        }

        public void HideHeader(float duration = 0.2f)
        {
            UIAnimations.HideGroupFadeOut(_header, duration);
        }

        public void ShowMainMenu(float duration = 0.2f)
        {
            UIAnimations.ShowGroupFadeIn(_mainMenu, duration);
        }

        public void HideMainMenu(float duration = 0.2f)
        {
            UIAnimations.HideGroupFadeOut(_mainMenu, duration);
        }

        /// <summary>
        /// Lets the main menu's buttons react again; showing and hiding do not change this.
        /// </summary>
        public void EnableMainMenu()
        {
            _mainMenu.interactable = true;
        }

        public void DisableMainMenu()
        {
            _mainMenu.interactable = false;
        }

        public void ShowProgressWidgets(float duration = 0.2f)
        {
            UIAnimations.ShowGroupFadeIn(_progressWidgets, duration);
        }

        public void HideProgressWidgets(float duration = 0.2f)
        {
            UIAnimations.HideGroupFadeOut(_progressWidgets, duration);
        }

        public void DestroyAllProgressWidgets()
        {
            _employeesProgressSystem.HideAll();
        }
    }
}
