using System;
using System.IO;
using Game.Scripts.Events;
using Newtonsoft.Json;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.Messaging;
using zaltanix.coreserver.controllers;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Saves
{
    /// <summary>
    /// Keeps the player's SaveModel: a JSON file under Application.persistentDataPath and a copy on
    /// the game server. Also pays the production owed for time away once the market runs again.
    /// </summary>
    public class SaveSystem
    {
        private const string DATA_NAME = "market";
        private const string FILE_NAME = "market_save.json";
        /// <summary>
        /// Seconds between unforced server saves, and between autosaves.
        /// </summary>
        private const int SAVE_INTERVAL = 30;
        /// <summary>
        /// Shorter gaps (a save just made, a quick switch away) are not simulated, as the
        /// simulation also fills the parking and the queues at once.
        /// </summary>
        private const int MIN_OFFLINE_SECONDS = 60;

        [Inject] private MarketGameStaticModel _staticModel;
        [Inject] private PremiumResearchRuntimeModel _researchModel;
        [Inject] private ServerTimeController _serverTime;
        [Inject] private CallSaveData.Factory _saveDataFactory;
        [Inject] private CallLoadData.Factory _loadDataFactory;
        [Inject] private IMessageBus _messageBus;

        private GameplaySystem _gameplay;
        private SaveModel _saveModel;
        private MarketModel _marketModel;
        private int _lastServerSave;
        private int _lastAutoSave;
        /// <summary>
        /// Server time from which offline production is owed; 0 when nothing is owed.
        /// </summary>
        private int _offlineSince;
        private bool _subscribed;

        private static string LocalPath => Path.Combine(Application.persistentDataPath, FILE_NAME);

        public void Initialize(GameplaySystem gameplay)
        {
            _gameplay = gameplay;
        }

        /// <summary>
        /// Safe to call again: the previous subscriptions are dropped first.
        /// </summary>
        public void SubscribeToEvents()
        {
            if (_subscribed)
            {
                _messageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
                _messageBus.UnSubscribe<GameGoesToBackgroundEvent>(OnGoesToBackground);
                _messageBus.UnSubscribe<GameReturnsFromBackgroundEvent>(OnReturnsFromBackground);
            }

            _messageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsed);
            _messageBus.Subscribe<GameGoesToBackgroundEvent>(OnGoesToBackground);
            _messageBus.Subscribe<GameReturnsFromBackgroundEvent>(OnReturnsFromBackground);
            _subscribed = true;
        }

        /// <summary>
        /// True when a readable local save exists.
        /// </summary>
        public bool IsLocalSaveAvailable()
        {
            return Parse(ReadLocal()) != null;
        }

        /// <summary>
        /// Reads the local save. Errors: "NOT_FOUND" without one, "JSON" when it cannot be read.
        /// </summary>
        public void Load(Action onSuccess, Action<string> onError)
        {
            string json = ReadLocal();
            if (json == null)
            {
                onError("NOT_FOUND");
                return;
            }

            var model = Parse(json);
            if (model == null)
            {
                onError("JSON");
                return;
            }

            _saveModel = model;
            onSuccess();
        }

        /// <summary>
        /// Downloads the server save and keeps it locally too. An unreadable one fails with
        /// ErrorDownloadingGameData; a failed call passes on its error code.
        /// </summary>
        public void ServerLoad(Action onSuccess, Action<int> onError)
        {
            var call = _loadDataFactory.Create();
            call.dataName = DATA_NAME;
            call.Call(reply =>
            {
                var model = Parse(call.body);
                if (model == null)
                {
                    onError(zaltanix.ErrorCodes.ErrorDownloadingGameData);
                    return;
                }

                _saveModel = model;
                WriteLocal(call.body);
                onSuccess();
            }, reply => onError(reply.errorCode));
        }

        /// <summary>
        /// The market to play: the loaded save, else the local one, else a new player's.
        /// </summary>
        public MarketModel LoadMarketModel()
        {
            if (_saveModel == null)
            {
                _saveModel = Parse(ReadLocal()) ?? SaveModel.CreateInitialModel(_staticModel);
            }

            _offlineSince = _saveModel.timestamp;
            _marketModel = _saveModel.CreateMarketModel(_staticModel, _researchModel, _serverTime);
            return _marketModel;
        }

        /// <summary>
        /// Saves the running market; does nothing before it is loaded.
        /// </summary>
        public void Save()
        {
            if (_marketModel == null)
            {
                return;
            }

            Save(SaveModel.FromMarketModel(_marketModel), false);
        }

        /// <summary>
        /// Stamps and keeps the model, writes it locally and, when forced or not done for a while,
        /// sends it to the server.
        /// </summary>
        public void Save(SaveModel model, bool forced)
        {
            int now = _serverTime.GetServerTimestamp();
            model.timestamp = now;
            _saveModel = model;

            string json = JsonConvert.SerializeObject(model);
            WriteLocal(json);

            if (forced || now - _lastServerSave >= SAVE_INTERVAL)
            {
                _lastServerSave = now;
                var call = _saveDataFactory.Create();
                call.dataName = DATA_NAME;
                call.dataTime = now;
                call.body = json;
                call.Call(reply => { }, reply => Debug.LogWarning("#Save# Server save failed: " + reply.errorCode));
            }
        }

        private void OnSecondElapsed(IMessageBusEvent eventData)
        {
            if (!IsMarketRunning())
            {
                return;
            }

            if (_offlineSince > 0)
            {
                PayOfflineProduction();
            }

            int now = _serverTime.GetServerTimestamp();
            if (now - _lastAutoSave >= SAVE_INTERVAL)
            {
                _lastAutoSave = now;
                Save();
            }
        }

        private void OnGoesToBackground(IMessageBusEvent eventData)
        {
            if (_marketModel == null)
            {
                return;
            }

            Save(SaveModel.FromMarketModel(_marketModel), true);
            _offlineSince = _saveModel.timestamp;
        }

        private void OnReturnsFromBackground(IMessageBusEvent eventData)
        {
            if (IsMarketRunning() && _offlineSince > 0)
            {
                PayOfflineProduction();
            }
        }

        private bool IsMarketRunning()
        {
            return _gameplay != null && _gameplay.IsRunning && _marketModel != null
                   && _gameplay.MarketSystem.GetModel() == _marketModel;
        }

        /// <summary>
        /// Simulates the market from the save time to now and adds what it earned, including money
        /// left pending.
        /// </summary>
        private void PayOfflineProduction()
        {
            int start = _offlineSince;
            int now = _serverTime.GetServerTimestamp();
            _offlineSince = 0;
            if (now - start < MIN_OFFLINE_SECONDS)
            {
                return;
            }

            var marketSystem = _gameplay.MarketSystem;
            double earned = marketSystem.SimulateMarketProduction(start, now);
            _marketModel.moneyPending = 0;
            Debug.Log("#Save# " + (now - start) + " s away earned " + earned);
            if (earned > 0)
            {
                marketSystem.AddMoneyAmount(earned);
            }
        }

        private static SaveModel Parse(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<SaveModel>(json);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static string ReadLocal()
        {
            return File.Exists(LocalPath) ? File.ReadAllText(LocalPath) : null;
        }

        private static void WriteLocal(string json)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(LocalPath));
            File.WriteAllText(LocalPath, json);
        }

        /// <summary>
        /// Raised with the fresh model saved after an evolution.
        /// </summary>
        public class SaveModelCreatedEvent : IMessageBusEvent
        {
            public readonly SaveModel saveModel;

            public SaveModelCreatedEvent(SaveModel saveModel)
            {
                this.saveModel = saveModel;
            }
        }
    }
}
