using System;
using System.Collections.Generic;
using UnityEngine;
using zaltanix.input;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Market;
using Zaltanix.Messaging;
using Zenject;

namespace Zaltanix.IdleMarket.Tutorial
{
    /// <summary>
    /// Keeps which tutorials are completed, runs one at a time and locks input for cutscenes. A
    /// tutorial is completed as soon as its condition on the market holds; completion is stored in
    /// the market statistics ("TUTORIAL_&lt;name&gt;" = 1), which are saved and kept across
    /// evolutions.
    /// </summary>
    public class TutorialSystem : MonoBehaviour
    {
        private const string STATISTIC_PREFIX = "TUTORIAL_";
        private static readonly ETutorial[] Tutorials = (ETutorial[])Enum.GetValues(typeof(ETutorial));

        [Inject] private MarketSystem _marketSystem;
        [Inject] private FilteredInputModule _input;
        [Inject] private IMessageBus _messageBus;

        private readonly HashSet<ETutorial> _completed = new HashSet<ETutorial>();
        private ETutorial? _runningTutorial;
        private bool _isSynced;
        private bool _releaseStartLock;
        private bool _evolutionFinished;
        private bool _moneyVanClaimed;

        public bool IsAnyTutorialRunning => _runningTutorial.HasValue;

        /// <summary>
        /// Reads the completed tutorials from the loaded market, i.e. from the save synced with the
        /// server. The first sync is the game's start: the lock TaskStartGame puts on input right
        /// after Init is released on the next frame, once the start has finished.
        /// </summary>
        public void SyncWithServer()
        {
            if (!_isSynced)
            {
                _releaseStartLock = true;
                _isSynced = true;
                _messageBus.Subscribe<MoneyVanClaimedEvent>(OnMoneyVanClaimed);
            }

            _completed.Clear();
            foreach (var tutorial in Tutorials)
            {
                if (_marketSystem.GetStatistic(STATISTIC_PREFIX + tutorial) > 0)
                {
                    _completed.Add(tutorial);
                }
            }
        }

        /// <summary>
        /// Completes every tutorial whose condition already holds, running or not.
        /// </summary>
        public void CompleteFinishedTutorials()
        {
            foreach (var tutorial in Tutorials)
            {
                if (!IsCompleted(tutorial) && IsConditionMet(tutorial))
                {
                    Complete(tutorial);
                }
            }
        }

        /// <summary>
        /// True when no tutorial is running, this one is not completed and every tutorial before it
        /// in the chain is.
        /// </summary>
        public bool ShouldStartTutorial(ETutorial tutorial)
        {
            if (IsAnyTutorialRunning || IsCompleted(tutorial))
            {
                return false;
            }

            foreach (var previous in Tutorials)
            {
                if (previous == tutorial)
                {
                    break;
                }
                if (!IsCompleted(previous))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The tutorial runs until its condition holds.
        /// </summary>
        public void StartTutorial(ETutorial tutorial)
        {
            _runningTutorial = tutorial;
            Debug.Log("#Tutorial# Started " + tutorial);
        }

        public bool IsCompleted(ETutorial tutorial)
        {
            return _completed.Contains(tutorial);
        }

        /// <summary>
        /// The evolution cutscene has ended, which is FinishEvolution's condition.
        /// </summary>
        public void OnEvolutionTutorialFinished(EvolutionTutorialFinishedEvent eventData)
        {
            _evolutionFinished = true;
            CompleteFinishedTutorials();
        }

        /// <summary>
        /// Only the object with this name reacts to clicks until UnlockInput; a name no object has
        /// blocks every click.
        /// </summary>
        public void LockInput(string clickableObject)
        {
            _input.clickableObject = clickableObject;
            _input.isFilterEnabled = true;
        }

        public void UnlockInput()
        {
            _input.isFilterEnabled = false;
            _input.clickableObject = null;
        }

        private void OnMoneyVanClaimed(IMessageBusEvent eventData)
        {
            _moneyVanClaimed = true;
        }

        private void Update()
        {
            if (!_isSynced)
            {
                return;
            }

            if (_releaseStartLock)
            {
                _releaseStartLock = false;
                UnlockInput();
            }

            CompleteFinishedTutorials();
        }

        private void Complete(ETutorial tutorial)
        {
            _completed.Add(tutorial);
            _marketSystem.SetStatistic(STATISTIC_PREFIX + tutorial, 1);
            if (_runningTutorial == tutorial)
            {
                _runningTutorial = null;
            }
            Debug.Log("#Tutorial# Completed " + tutorial);
        }

        /// <summary>
        /// Upgrades count from level 2 (level 1 is the build).
        /// </summary>
        private bool IsConditionMet(ETutorial tutorial)
        {
            var model = _marketSystem.GetModel();
            switch (tutorial)
            {
                case ETutorial.Basic:
                    return _marketSystem.GetShopsBuilt().Count >= 1;
                case ETutorial.UpgradeShop:
                    return _marketSystem.GetShopsBuilt().Exists(shop => shop.level >= 2);
                case ETutorial.UpgradeParking:
                    return _marketSystem.GetParkingModel().level >= 2;
                case ETutorial.MarketingCampaign:
                    return !string.IsNullOrEmpty(model.lastMarketingId);
                case ETutorial.UpgradeCheckout:
                    foreach (var zone in model.zones.Values)
                    {
                        if (zone.isCheckout && zone.level >= 2)
                        {
                            return true;
                        }
                    }
                    return false;
                case ETutorial.MoneyVans:
                    return _moneyVanClaimed;
                case ETutorial.BuildBackery:
                    // The bakery is the market's second shop.
                    return _marketSystem.GetShopsBuilt().Count >= 2;
                case ETutorial.Evolution:
                    return model.evolution >= 1;
                case ETutorial.FinishEvolution:
                    return _evolutionFinished;
                default:
                    return false;
            }
        }
    }
}
