using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Parking.MoneyVans
{
    /// <summary>
    /// Sends money vans to the island's van places as the static data describes: the first after
    /// initialSpawnDelay, each next one after a delay drawn from its tier. A claimed van pays its
    /// amount, counts as a collected truck and leaves.
    /// </summary>
    public class MoneyVanSystem
    {
        [Inject] private MarketSystem _marketSystem;
        [Inject] private MarketGameStaticModel _staticModel;
        [Inject] private PremiumResearchRuntimeModel _premiumResearchRuntimeModel;
        [Inject] private IMessageBus _messageBus;

        private MoneyVanView[] _vans = new MoneyVanView[0];
        private MoneyVanStaticModel _template;
        private float _elapsedTime;
        private float _nextSpawnDelay;

        /// <summary>
        /// Uses "MONEY_VAN_&lt;evolution&gt;", else "MONEY_VAN"; without either no van comes.
        /// </summary>
        public void Initialize()
        {
            _template = _staticModel.GetMoneyVan("MONEY_VAN_" + _marketSystem.GetModel().evolution)
                        ?? _staticModel.GetMoneyVan("MONEY_VAN");
            _vans = _marketSystem.View.GetMoneyVanViews() ?? new MoneyVanView[0];

            foreach (var van in _vans)
            {
                van.Initialize(OnVanClaimed);
            }

            _elapsedTime = 0f;
            _nextSpawnDelay = _template != null ? _template.initialSpawnDelay : 0f;
        }

        /// <summary>
        /// Time only counts while some van place is empty.
        /// </summary>
        public void Tick(float deltaTime)
        {
            if (_template == null)
            {
                return;
            }

            var van = FindEmptyPlace();
            if (van == null)
            {
                return;
            }

            _elapsedTime += deltaTime;
            if (_elapsedTime < _nextSpawnDelay)
            {
                return;
            }

            int tier = SelectRandomTier();
            float multiplier = Random.Range(_template.minAmount[tier], _template.maxAmount[tier]);
            van.Show(multiplier * _marketSystem.GetModel().TotalProductionPerSecond * _premiumResearchRuntimeModel.moneyVanMultiplier);

            _elapsedTime = 0f;
            _nextSpawnDelay = Random.Range(_template.minSpawnDelay[tier], _template.maxSpawnDelay[tier]);
        }

        private void OnVanClaimed(MoneyVanView van)
        {
            _marketSystem.AddMoneyAmount(van.Money);
            _marketSystem.AddToStatistic(QuestConstants.TRUCKS_COLLECTED, 1);
            van.Hide();
            _messageBus.Notify(new MoneyVanClaimedEvent(van));
        }

        private MoneyVanView FindEmptyPlace()
        {
            foreach (var van in _vans)
            {
                if (!van.IsWaiting)
                {
                    return van;
                }
            }

            return null;
        }

        /// <summary>
        /// Walks the cumulative weights out of 100; rolls past the sum give the last tier.
        /// </summary>
        private int SelectRandomTier()
        {
            var roll = Random.Range(0, 100);
            var accumulated = 0f;

            for (int i = 0; i < _template.probabilities.Length; i++)
            {
                accumulated += _template.probabilities[i];
                if (roll < accumulated)
                {
                    return i;
                }
            }

            return _template.probabilities.Length - 1;
        }
    }
}
