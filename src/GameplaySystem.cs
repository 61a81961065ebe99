/*
 * Runs the market game scene. Init sets up the injected subsystems in a fixed order, loads the
 * saved market model, resumes play and starts at most one tutorial. While running and initialised,
 * Update ticks every subsystem each frame with a clamped delta. When the model is flagged ready to
 * evolve, it plays an evolution animation whose visuals callback clears cars, people and
 * generators, saves a fresh model that keeps chosen progress, and calls Init again. Pause and
 * Resume switch IsRunning along with tweens tagged "Gameplay", and the pause button and video ad
 * events also drive them.
 */
using System;
using System.Collections.Generic;
using Zaltanix.IdleMarket.UI.Buttons;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Zaltanix.Core.Game.Audio;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.PathFinding;
using Zaltanix.IdleMarket.Pool;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.Selection;
using Zaltanix.IdleMarket.UI;
using zaltanix.kernel;
using Zaltanix.UnitWalk;
using Zenject;
using Zaltanix.IdleMarket.VIP;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Evolution;
using zaltanix.video.events;
using Zaltanix.IdleMarket.Marketing;
using zaltanix.coreserver.controllers;
using Zaltanix.IdleMarket.Gacha;
using zaltanix.coreserver.calls.gachas;
using UnityEngine.SceneManagement;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.Messaging;
using zaltanix.taskmanager;
using Game.Scripts.Events;
using zaltanix.corebase.user;

namespace Zaltanix.IdleMarket
{
    public class GameplaySystem : MonoBehaviour
    {
        private Dictionary<string, GeneratorControllerBase> _generatorControllers = new Dictionary<string, GeneratorControllerBase>();

        [Header("References")] [SerializeField] public MarketButton _pauseButton;

        [SerializeField] private Camera _gameCamera;
        [SerializeField] private GachaAnimationController _gachaAnimation;

        /// <summary>
        /// Set at the end of Init and cleared when evolution begins, so Update skips ticking until
        /// Init runs again after the evolution reset.
        /// </summary>
        private          bool   _isInitialized;
        /// <summary>
        /// Cleared by Pause and PlayEvolutionAnimation, and set by Resume, Init (through Resume)
        /// and OnEvolutionAnimationFinished; Update does nothing while it is false.
        /// </summary>
        public bool IsRunning { get; private set; }
        public bool IsGachaAnimationActive { get; private set; }

        public MarketModel GetMarketModel()
        {
            return MarketSystem.GetModel();
        }

        #region Inject properties

        [Inject] private ServerTimeController _serverTimeController;
        [Inject] private PremiumResearchRuntimeModel _premiumResearchRuntimeModel;
        [Inject] private MarketGameStaticModel _gameStaticModel;
        [Inject] private PeopleSystem _peopleSystem;
        [Inject] private AudioSystem _audioSystem;
        [Inject] private VIPSystem _peopleVIPSystem;
        [Inject(Id = "gameplay")] private GameObjectPool _gameplayPool;
        [Inject] private DiContainer _container;
        [Inject] private SelectSystem _selectSystem;
        [Inject] private CheckoutSystem _checkoutSystem;
        [Inject] private SaveSystem _saveSystem;
        [Inject] private CarSystem _carSystem;
        [Inject] private PathFindingSystem _pathFindingSystem;
        [Inject] private PremiumResearchController _premiumResearchController;
        [Inject] public BoostersSystem BoostersSystem;
        [Inject] private KernelSettings _kernelSettings;
        [Inject(Id = "localplayer")] protected UserModel _userModel;
        [Inject] private QuestController _questController;
        [Inject] private UnitWalkSystem _unitWalkSystem;
        [Inject] private MarketAnalytics _marketAnalytics;
        [Inject] private RewardedVideoPlayer _videoPlayer;

        private GameVideoEventsReceiver _videoEventController = new GameVideoEventsReceiver();

        [Inject] protected IMessageBus MessageBus { get; private set; }
        [Inject] public MarketSystem MarketSystem { get; private set; }
        [Inject] public MarketingSystem MarketingSystem { get; private set; }
        [Inject] public UISystem UiSystem { get; private set; }
        [Inject] public MoneyVanSystem MoneyVanSystem { get; private set; }
        [Inject] public TutorialSystem TutorialSystem { get; private set; }

        #endregion

        #region Init

        /// <summary>
        /// DOTween.Pause with an id affects only tweens tagged "Gameplay"; untagged tweens, such as
        /// the gacha UI sequence below, keep playing.
        /// </summary>
        public void Pause()
        {
            IsRunning = false;
            DOTween.Pause("Gameplay");
        }

        public void Resume()
        {
            IsRunning = true;
            DOTween.Play("Gameplay");
        }

        private void OnPauseButtonClicked()
        {
            if (IsRunning)
            {
                Pause();
            }
            else
            {
                Resume();
            }
        }

        public void Init()
        {
            _unitWalkSystem.Initialize(Time.time);

            // Removing before adding keeps a single listener when Init runs a second time, as it
            // does after evolution.
            _pauseButton.onClick.RemoveListener(OnPauseButtonClicked);
            _pauseButton.onClick.AddListener(OnPauseButtonClicked);

            Application.targetFrameRate = 60;
            // DOTween preallocates room for 500 tweeners and 350 sequences.
            DOTween.SetTweensCapacity(500, 350);

            _gameplayPool.Init();

            _saveSystem.Initialize(this);
            _saveSystem.SubscribeToEvents();

            _marketAnalytics.Initialize();
            _marketAnalytics.SubscribeToEvents();

            // The saved model is loaded and handed to MarketSystem before the other systems
            // initialise and before any refresh call.
            var marketModel = _saveSystem.LoadMarketModel();
            MarketSystem.Init(marketModel);

            _peopleSystem.Init();
            _peopleVIPSystem.Init();
            BoostersSystem.Init();
            _selectSystem.gameCamera = _gameCamera;
            _selectSystem.Initialize();

            _pathFindingSystem.Init();
            _premiumResearchController.Initialize();

            MarketSystem.RefreshGeneratorControllers();
            MarketSystem.RefreshDecorations();
            MarketSystem.RefreshMarketVisuals();

            _pathFindingSystem.Manage();

            UiSystem.Initialize();

            _premiumResearchController.RefreshAll();
            // Visuals are refreshed again here, after the premium research refresh; the first
            // refresh came before UI initialisation.
            MarketSystem.RefreshMarketVisuals();

            MoneyVanSystem.Initialize();

            // Looked up in the scene on every Init; PlayEvolutionAnimation checks it for null
            // before use.
            _evolutionAnimationController = FindObjectOfType<EvolutionAnimationController>();
            _evolutionAnimationController.Initialize();

            _gachaAnimation.Initialize(_container);

            // Play resumes here, but Update still returns early until _isInitialized is set a few
            // lines below.
            Resume();

            _videoEventController.Initialize(this, MessageBus, _gameplayPool);

            _isInitialized = true;

            //Tutorial
            TutorialSystem.SyncWithServer();
            TutorialSystem.CompleteFinishedTutorials();
            // At most one tutorial starts: the first in this order whose ShouldStartTutorial is
            // true. If Basic qualifies, no later tutorial is checked, even one that would also
            // qualify.
            if (TutorialSystem.ShouldStartTutorial(ETutorial.Basic))
            {
                TutorialSystem.StartTutorial(ETutorial.Basic);
            }
            else if (TutorialSystem.ShouldStartTutorial(ETutorial.UpgradeShop))
            {
                TutorialSystem.StartTutorial(ETutorial.UpgradeShop);
            }
            else if (TutorialSystem.ShouldStartTutorial(ETutorial.UpgradeParking))
            {
                TutorialSystem.StartTutorial(ETutorial.UpgradeParking);
            }
            else if (TutorialSystem.ShouldStartTutorial(ETutorial.MarketingCampaign))
            {
                TutorialSystem.StartTutorial(ETutorial.MarketingCampaign);
            }
            else if (TutorialSystem.ShouldStartTutorial(ETutorial.UpgradeCheckout))
            {
                TutorialSystem.StartTutorial(ETutorial.UpgradeCheckout);
            }
            else if (TutorialSystem.ShouldStartTutorial(ETutorial.MoneyVans))
            {
                TutorialSystem.StartTutorial(ETutorial.MoneyVans);
            }
            else if (TutorialSystem.ShouldStartTutorial(ETutorial.BuildBackery))
            {
                TutorialSystem.StartTutorial(ETutorial.BuildBackery);
            }
            else if (TutorialSystem.ShouldStartTutorial(ETutorial.Evolution))
            {
                TutorialSystem.StartTutorial(ETutorial.Evolution);
            }
            else if (TutorialSystem.ShouldStartTutorial(ETutorial.FinishEvolution))
            {
                TutorialSystem.StartTutorial(ETutorial.FinishEvolution);
            }
        }
        #endregion

        #region Update

        void Update()
        {
            float deltaTime = Time.deltaTime;

            // The paused check comes before the clamp, so a paused game does no work at all.
            if (!IsRunning)
            {
                return;
            }

            // Long frames are capped: a 0.5 s hitch advances the systems by only 0.1 s. The unit
            // walk job and MoneyVanSystem still receive the raw Time.deltaTime.
            if (deltaTime > 0.1f)
            {
                deltaTime = 0.1f;
            }

            // The update should do nothing until fully initialized and we should always at this point have a model.
            if (!_isInitialized)
            {
                return;
            }

            // Events are processed and a new job started only on frames where EndJob returns true.
            if (_unitWalkSystem.EndJob())
            {
                _unitWalkSystem.ProcessEvents();
                _unitWalkSystem.StartJob(Time.deltaTime);
            }

            _selectSystem.Tick(deltaTime);
            MarketSystem.Tick(deltaTime);
            _peopleSystem.Tick(deltaTime);
            _peopleVIPSystem.Tick(deltaTime);
            _carSystem.Tick(deltaTime);
            _checkoutSystem.PlacePeopleOnCheckouts();
            MoneyVanSystem.Tick(Time.deltaTime);
            // Deleted people and cars are processed after all ticks, so removals queued during
            // this frame are applied within the same frame.
            _peopleSystem.ProcessDeletedPeople();
            _carSystem.ProcessDeletedCars();
            UiSystem.Tick(deltaTime);
            BoostersSystem.Tick(deltaTime);
            _audioSystem.UpdateSystem(deltaTime);

            if (MarketSystem.GetModel().readyToEvolve)
            {
                // Clearing the flag first stops later frames from ticking while the evolution
                // animation runs; Init sets it again.
                _isInitialized = false;
                EvolveMarket();
            }
        }

        /// <summary>
        /// Unity calls this with true when the app goes to the background and false when it
        /// returns; each case is sent on the bus as its own event.
        /// </summary>
        private void OnApplicationPause(bool pause)
        {
            if (!pause)
            {
                MessageBus.Notify(new GameReturnsFromBackgroundEvent());
            }
            else
            {
                MessageBus.Notify(new GameGoesToBackgroundEvent());
            }
        }

        #endregion

        #region Evolution

        private void EvolveMarket()
        {
            // The unit walk job is ended and active units are reset before the animation begins.
            _unitWalkSystem.EndJob(true);
            _unitWalkSystem.ResetActiveUnits();
            PlayEvolutionAnimation();
        }

        EvolutionAnimationController _evolutionAnimationController;

        private void PlayEvolutionAnimation()
        {
            if (_evolutionAnimationController == null)
            {
                return;
            }

            // Stops Update while the animation plays; the controller receives the current
            // evolution value and two callbacks.
            IsRunning = false;
            UiSystem.DestroyAllProgressWidgets();
            _evolutionAnimationController.StartAnimation(MarketSystem.GetModel().evolution, OnChangeEvolutionVisuals, OnEvolutionAnimationFinished);
        }

        private void OnChangeEvolutionVisuals()
        {
            // Exceptions from deleting cars and people are swallowed, so generator deletion, the
            // save and the re-Init still run.
            try
            {
                _carSystem.DeleteAll();
                _peopleSystem.DeleteAll();
            }
            catch (Exception)
            {
            }
            MarketSystem.DeleteAllGenerators();

            var marketModel = MarketSystem.GetModel();
            MarketSystem.SetStatistic("REACH_EVOLUTION", marketModel.evolution);

            // Starts from an initial model, so everything not copied below is reset by the
            // evolution.
            var saveModel = SaveModel.CreateInitialModel(_gameStaticModel);
            // We must keep current evolution and save time to continue it in next Init.
            saveModel.evolution = marketModel.evolution;
            saveModel.currentArena = marketModel.currentArena;
            saveModel.customersServed = marketModel.customersServed;
            saveModel.statistics = marketModel.statistics;
            saveModel.activeQuests = marketModel.activeQuests;
            saveModel.finishVideoPowerUpTimestamp = marketModel.finishVideoPowerUpTimestamp;
            saveModel.finishMarketingTimestamp = marketModel.finishMarketingTimestamp;
            saveModel.lastMarketingId = marketModel.lastMarketingId;
            _saveSystem.Save(saveModel, true);

            MessageBus.Notify(new SaveSystem.SaveModelCreatedEvent(saveModel));
            _unitWalkSystem.Reset();
            // Init rebuilds every system from the new save and sets _isInitialized again; it also
            // calls Resume, which sets IsRunning back to true.
            Init();
        }

        private void OnEvolutionAnimationFinished()
        {
            IsRunning = true;

            TutorialSystem.OnEvolutionTutorialFinished(new EvolutionTutorialFinishedEvent());

            // Camera bounds are looked up by name after the rebuild; a missing one is set to null
            // so a transform from before the evolution is not kept.
            var bound1 = GameObject.Find("cameraBound1");
            var bound2 = GameObject.Find("cameraBound2");

            if (bound1 != null)
            {
                UiSystem.WorldCameraMovement.priorityBound1 = bound1.transform;
            }
            else
            {
                UiSystem.WorldCameraMovement.priorityBound1 = null;
            }

            if (bound2 != null)
            {
                UiSystem.WorldCameraMovement.priorityBound2 = bound2.transform;
            }
            else
            {
                UiSystem.WorldCameraMovement.priorityBound2 = null;
            }

            UiSystem.ShowMainMenu(0.2f);
        }

        #endregion

        #region Gacha

        /// <summary>
        /// IsGachaAnimationActive stays true until the Play completion callback, which shows the UI
        /// again, then calls onFinished, then clears the flag. The UI is hidden after a 0.2 s delay
        /// by an untagged sequence, so Pause does not stop it.
        /// </summary>
        public void ShowGachaOpeningAnimation(GachaPrizesModel[] prizes, EGachaMachine machine = EGachaMachine.Regular,
            Action onLastPrizeFinished = null, Action onFinished = null)
        {
            IsGachaAnimationActive = true;
            _premiumResearchController.RefreshAll();
            MarketSystem.RefreshMarketVisuals();
            
            _gachaAnimation.Play(prizes, machine, onLastPrizeFinished, () => {
                UiSystem.ShowProgressWidgets(0.2f);
                UiSystem.EnableMainMenu();
                UiSystem.ShowHeader(0.2f);
                onFinished?.Invoke();
                IsGachaAnimationActive = false;
            });

            // Hide UI
            
            var sequence = DOTween.Sequence();
            sequence.AppendInterval(0.2f);
            sequence.AppendCallback(() =>
            {
                UiSystem.DisableMainMenu();
                UiSystem.HideCurrentMenu();
                UiSystem.HideMainMenu();
                UiSystem.HideProgressWidgets();
                UiSystem.HideHeader();
            });
            sequence.Play();
        }

        #endregion

        #region Video power up

        /// <summary>
        /// Plays a video ad, when one is available; its reward extends the power-up.
        /// </summary>
        public void WatchVideoForPowerUp()
        {
            // When no video is available nothing happens and no reward is given.
            if (_videoPlayer.IsVideoAvailable)
            {
                _videoPlayer.Play("POWERUP", AddVideoPowerUp);
            }
        }

        /// <summary>
        /// Extends the power-up from now if it has expired, or from its current end if it is still
        /// active, then caps the total. With a 600 bonus, a 1800 max and now = 1000: an end of 900
        /// becomes 1600, while an end of 2500 becomes 3100 and is capped at 2800. The watch count
        /// rises only when GetVideoBonusTimeLeft is zero or less.
        /// </summary>
        public void AddVideoPowerUp()
        {
            var currentTimestamp = _serverTimeController.GetServerTimestamp();
            var marketModel = GetMarketModel();
            
            // Increase count only if we are not currently using a video multiply bonus
            if (!IsMultiplyPriceLocked())
            {
                marketModel.videosWatchedForAdCampaign++;
            }

            if (marketModel.finishVideoPowerUpTimestamp < currentTimestamp)
            {
                marketModel.finishVideoPowerUpTimestamp =  currentTimestamp + GetVideoBonusDuration();
            }
            else
            {
                marketModel.finishVideoPowerUpTimestamp += GetVideoBonusDuration();
            }

            // Ensure that we cannot extend above limit
            if (marketModel.finishVideoPowerUpTimestamp > currentTimestamp + GetMaxVideoPowerUpDuration())
            {
                marketModel.finishVideoPowerUpTimestamp = currentTimestamp + GetMaxVideoPowerUpDuration();
            }
            
        }

        public bool IsMultiplyPriceLocked()
        {
            // Locked while the user's video_reward_time plus the configured wait time is still
            // ahead of server time.
            return GetVideoBonusTimeLeft() > 0;
        }

        public int GetVideoMultiplierTimeLeft()
        {
            var finishVideoMultiplierPowerUpTimestamp = GetMarketModel().finishVideoPowerUpTimestamp;
            var currentTimestamp = _serverTimeController.GetServerTimestamp();
            // Negative once the power-up has expired; callers get the raw difference.
            return finishVideoMultiplierPowerUpTimestamp - currentTimestamp;
        }

        public int GetVideoBonusTimeLeft()
        {
            var currentTimestamp = _serverTimeController.GetServerTimestamp();
            return _userModel.video_reward_time
                + MarketConfigurationStaticModel.videoWaitTime - currentTimestamp;
        }

        /// <summary>
        /// Base duration from config plus the premium research bonus; the cap below is built the
        /// same way.
        /// </summary>
        public int GetVideoBonusDuration() => MarketConfigurationStaticModel.videoPowerUpDuration + _premiumResearchRuntimeModel.videoPowerUp;
        public int GetMaxVideoPowerUpDuration() => MarketConfigurationStaticModel.maxVideoPowerUpDuration + _premiumResearchRuntimeModel.maxVideoPowerUp;
        #endregion

        private void OnDestroy()
        {
            // Removes the video event subscriptions so the receiver stops calling into a destroyed
            // component.
            _videoEventController.Finish();
            _unitWalkSystem.Finish();
        }

        [Serializable]
        private class ZoneEntry
        {
            public string                      name;
            public GeneratorControllerBase     controller;
        }
    }
}
