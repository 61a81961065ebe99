// Stand-in for Zaltanix.Messaging (the maker's message bus): typed publish/subscribe of game events.
using System;
using System.Collections.Generic;
using zaltanix.kernel;

namespace Zaltanix.Messaging
{
    /// <summary>
    /// Marks a class as an event that travels on the message bus.
    /// </summary>
    public interface IMessageBusEvent
    {
    }

    public interface IMessageBus
    {
        void Subscribe<T>(Action<T> handler) where T : IMessageBusEvent;
        void UnSubscribe<T>(Action<T> handler) where T : IMessageBusEvent;
        void Notify<T>(T busEvent) where T : IMessageBusEvent;
    }

    /// <summary>
    /// Delivers each notified event to the handlers subscribed to its type or to any type it derives
    /// from, in subscription order. Handlers added or removed during a delivery take effect at once
    /// for removal and from the next notification for addition.
    /// </summary>
    public class MessageBus : IMessageBus, IMessageBusGlobalSubscriber
    {
        private class Subscription
        {
            public Type EventType;
            public Delegate Handler;
            public Action<IMessageBusEvent> Invoke;
            public bool Removed;
        }

        private readonly List<Subscription> _subscriptions = new List<Subscription>();

        public void Subscribe<T>(Action<T> handler) where T : IMessageBusEvent
        {
            _subscriptions.Add(new Subscription
            {
                EventType = typeof(T),
                Handler = handler,
                Invoke = busEvent => handler((T)busEvent)
            });
        }

        /// <summary>
        /// Removes one earlier subscription of the same handler to the same event type.
        /// </summary>
        public void UnSubscribe<T>(Action<T> handler) where T : IMessageBusEvent
        {
            int index = _subscriptions.FindIndex(s => s.EventType == typeof(T) && Equals(s.Handler, handler));
            if (index >= 0)
            {
                _subscriptions[index].Removed = true;
                _subscriptions.RemoveAt(index);
            }
        }

        public void Notify<T>(T busEvent) where T : IMessageBusEvent
        {
            foreach (var subscription in _subscriptions.ToArray())
            {
                if (!subscription.Removed && subscription.EventType.IsInstanceOfType(busEvent))
                {
                    subscription.Invoke(busEvent);
                }
            }
        }
    }
}
