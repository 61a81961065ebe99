/*
 * Shows the details of one evolution level. These are its localized name and description, a large
 * portrait and its profit multiplier. A tag and a bottom area mark the level as past, current or
 * upcoming, and an evolve button shows a price. ShowInternal shows the model's own evolution,
 * while ShowLevel can show any level compared against model.evolution. A click on the evolve
 * button is passed on through OnEvolveButtonClicked. Each server-time second event refreshes the
 * price button.
 */
using System;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Widgets;
using Zaltanix.Messaging;
using DG.Tweening;
using zaltanix.coreserver.controllers;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;
using zaltanix.ui;

namespace Zaltanix.IdleMarket.UI.Evolution
{
    public class EvolutionMenuLevelOverviewDisplayer : DisplayerBase<MarketModel>
    {
        [SerializeField] TextLocalize _nameLabel = null;
        [SerializeField] TextLocalize _descriptionLabel = null;
        [SerializeField] Image _portrait = null;
        [SerializeField] GameObject _oldTag;
        [SerializeField] GameObject _currentTag;
        [SerializeField] GameObject _nextTag;
        [SerializeField] TextMeshProUGUI _profitMultiplier = null;

        [SerializeField] MarketButton _evolveButton = null;
        [SerializeField] ButtonPriceReactive _priceButton = null;

        [SerializeField] GameObject _currentBottomArea = null;
        [SerializeField] GameObject _oldBottomArea = null;

        /// <summary>
        /// Raised with no arguments when the evolve button is clicked; it is hidden from the
        /// Inspector, so listeners are added from code.
        /// </summary>
        [HideInInspector]
        public Button.ButtonClickedEvent OnEvolveButtonClicked;


        [Inject] protected IAssetProvider AssetProvider { get; private set; }
        [Inject] protected MarketSystem MarketSystem { get; private set; }
        [Inject] protected IMessageBus MessageBus { get; private set; }

        protected override void ShowInternal(MarketModel element)
        {
            ShowLevel(element.evolution);
        }

        protected override void SubscribeToEventsInternal()
        {
            _evolveButton.onClick.AddListener(OnEvolveButtonClickedEvent);
            // The per-second event re-evaluates the price button every second while the displayer
            // is subscribed.
            MessageBus.Subscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _evolveButton.onClick.RemoveListener(OnEvolveButtonClickedEvent);
            // Removes both subscriptions made in SubscribeToEventsInternal, so neither handler is
            // called after unsubscribing.
            MessageBus.UnSubscribe<ServerTimeController.SecondElapsedEvent>(OnSecondElapsedEvent);
        }

        private void OnSecondElapsedEvent(IMessageBusEvent eventData)
        {
            Refresh();
        }

        public void ShowLevel(int level)
        {
            _nameLabel.key = CreateNameKey(level);
            _descriptionLabel.key = CreateDescriptionKey(level);

            _nameLabel.Localize();
            _descriptionLabel.Localize();

            _portrait.sprite = AssetProvider.ProvideResourceByName<Sprite>(CreateIconName(level));

            double multiplier = MarketSystem.GetEvolutionMultiplier(level);
            // N0 rounds to a whole number with group separators, e.g. 1500 shows as "x1,500" in an
            // English culture.
            _profitMultiplier.text = "x" + multiplier.ToString("N0");

            // Exactly one branch runs, setting one tag and at most one bottom area by comparing
            // the level with model.evolution.
            if (level < model.evolution)
            {
                _oldTag.SetActive(true);
                _currentTag.SetActive(false);
                _nextTag.SetActive(false);

                _oldBottomArea.SetActive(true);
                _currentBottomArea.SetActive(false);

                _evolveButton.gameObject.SetActive(false);
            }
            else if (level == model.evolution)
            {
                _oldTag.SetActive(false);
                _currentTag.SetActive(true);
                _nextTag.SetActive(false);

                _oldBottomArea.SetActive(false);
                _currentBottomArea.SetActive(true);

                _evolveButton.gameObject.SetActive(false);
            }
            else if (level > model.evolution)
            {
                _oldTag.SetActive(false);
                _currentTag.SetActive(false);
                _nextTag.SetActive(true);

                _oldBottomArea.SetActive(false);
                _currentBottomArea.SetActive(false);

                // Only the level directly after the current one gets a visible button; later
                // upcoming levels show just the next tag.
                bool activate = level == model.evolution + 1;
                _evolveButton.gameObject.SetActive(activate);
                // The price is set for every upcoming level, even when its button stays hidden.
                _priceButton.requiredPrice = MarketSystem.GetEvolutionCost(level);
            }

            // Runs after the price has been assigned, so the price button is evaluated against the
            // new required price.
            Refresh();
        }

        public override void Refresh()
        {
            _priceButton.Refresh();
        }

        private string CreateNameKey(int evolutionLevel)
        {
            return $"TITLE_{evolutionLevel}";
        }

        private string CreateDescriptionKey(int evolutionLevel)
        {
            return $"DESCRIPTION_{evolutionLevel}";
        }

        private string CreateIconName(int evolutionLevel)
        {
            return $"evolution_icon_big_{evolutionLevel}";
        }

        private void OnEvolveButtonClickedEvent()
        {
            // Passes the click on to whatever listeners were added to OnEvolveButtonClicked.
            OnEvolveButtonClicked.Invoke();
        }
    }
}
