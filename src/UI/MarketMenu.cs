using DG.Tweening;
using UnityEngine;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.Messaging;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    /// <summary>
    /// Base of the game's menus. Life cycle: Initialize once, SubscribeToEvents while open,
    /// ShowAnimated / HideAnimated, GetFocus when it becomes the current menu. A plain MarketMenu
    /// (no subclass) shows and hides at once.
    /// </summary>
    public class MarketMenu : MonoBehaviour
    {
        /// <summary>
        /// Optional: menus that are not opened by the player (overlays) have none.
        /// </summary>
        [SerializeField] private MarketButton _backButton;

        [Inject] protected UISystem UiSystem { get; private set; }
        [Inject] protected IMessageBus MessageBus { get; private set; }

        public bool IsInitialized { get; private set; }

        public bool IsSubscribedToEvents { get; private set; }

        /// <summary>
        /// Runs InitializeInternal on the first call only.
        /// </summary>
        public void Initialize()
        {
            if (IsInitialized)
            {
                return;
            }
            InitializeInternal();
            IsInitialized = true;
        }

        /// <summary>
        /// Resubscribing first unsubscribes, so handlers are never registered twice. While
        /// subscribed, every money change refreshes the menu.
        /// </summary>
        public void SubscribeToEvents()
        {
            if (IsSubscribedToEvents)
            {
                UnSubscribeToEvents();
            }
            if (_backButton != null)
            {
                _backButton.onClick.AddListener(OnBackButtonClicked);
            }
            MessageBus.Subscribe<MoneyAddedEvent>(OnMoneyAdded);
            SubscribeToEventsInternal();
            IsSubscribedToEvents = true;
        }

        public void UnSubscribeToEvents()
        {
            if (!IsSubscribedToEvents)
            {
                return;
            }
            if (_backButton != null)
            {
                _backButton.onClick.RemoveListener(OnBackButtonClicked);
            }
            MessageBus.UnSubscribe<MoneyAddedEvent>(OnMoneyAdded);
            UnSubscribeToEventsInternal();
            IsSubscribedToEvents = false;
        }

        public Sequence ShowAnimated(float duration = 0.2f)
        {
            return ShowAnimatedInternal(duration);
        }

        public Sequence HideAnimated(float duration = 0.2f)
        {
            return HideAnimatedInternal(duration);
        }

        /// <summary>
        /// Called each time the menu becomes the current one.
        /// </summary>
        public virtual void GetFocus()
        {
            Refresh();
        }

        protected virtual void Refresh()
        {
        }

        /// <summary>
        /// Closes this menu, as its back button does.
        /// </summary>
        protected void OnBackButtonClicked()
        {
            UiSystem.HideCurrentMenu();
        }

        protected virtual void InitializeInternal()
        {
        }

        protected virtual Sequence ShowAnimatedInternal(float duration = 0.2f)
        {
            return DOTween.Sequence();
        }

        protected virtual Sequence HideAnimatedInternal(float duration = 0.2f)
        {
            return DOTween.Sequence();
        }

        protected virtual void SubscribeToEventsInternal()
        {
        }

        protected virtual void UnSubscribeToEventsInternal()
        {
        }

        private void OnMoneyAdded(IMessageBusEvent eventData)
        {
            Refresh();
        }
    }
}
