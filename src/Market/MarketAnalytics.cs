using System.Collections.Generic;
using Zaltanix.Core.Analytics;
using Zaltanix.IdleMarket.Events;
using Zaltanix.Messaging;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Market
{
    /// <summary>
    /// Reports market milestones (shops built, evolutions) to analytics, and remembers on the
    /// device which shops were ever built, which MarketSystem reads to play the build animation
    /// only the first time.
    /// </summary>
    public class MarketAnalytics
    {
        private const string SHOP_BUILT_KEY = "ANALYTICS/SHOPS/IS_BUILT/";

        [Inject] private IMessageBus _messageBus;
        [Inject] private IAnalyticsProvider _analytics;

        private bool _subscribed;

        /// <summary>
        /// Nothing to prepare; kept for the start order of the systems.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// Safe to call again after an evolution: the previous subscriptions are dropped first.
        /// </summary>
        public void SubscribeToEvents()
        {
            if (_subscribed)
            {
                _messageBus.UnSubscribe<ShopBuildEvent>(OnShopBuilt);
                _messageBus.UnSubscribe<MarketEvolvedEvent>(OnMarketEvolved);
            }

            _messageBus.Subscribe<ShopBuildEvent>(OnShopBuilt);
            _messageBus.Subscribe<MarketEvolvedEvent>(OnMarketEvolved);
            _subscribed = true;
        }

        private void OnShopBuilt(IMessageBusEvent eventData)
        {
            var shop = ((ShopBuildEvent)eventData).Generator?.View?.GetModel();
            if (shop == null)
            {
                return;
            }

            bool firstTime = PlayerPrefs.GetInt(SHOP_BUILT_KEY + shop.id) != 1;
            PlayerPrefs.SetInt(SHOP_BUILT_KEY + shop.id, 1);
            Send("ShopBuilt", "shop", shop.id, "first_time", firstTime.ToString());
        }

        private void OnMarketEvolved(IMessageBusEvent eventData)
        {
            Send("MarketEvolved", "evolution", ((MarketEvolvedEvent)eventData).evolution.ToString());
        }

        private void Send(string name, params string[] keysAndValues)
        {
            var parameters = new Dictionary<string, string>();
            for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
            {
                parameters[keysAndValues[i]] = keysAndValues[i + 1];
            }

            _analytics.SendEvent(new DesignEvent(name, parameters, new string[0]));
        }
    }
}
