using System.Collections.Generic;
using Zenject;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.People;

namespace Zaltanix.IdleMarket.Boosters
{
    /// <summary>
    /// Runs the boosters a player earns for a time. Shops and Checkouts boost every built zone of
    /// that kind; Bus brings clients to the bus stop at the parking's own rate, on top of the cars.
    /// </summary>
    public class BoostersSystem
    {
        [Inject] private MarketSystem _marketSystem;
        [Inject] private PeopleSystem _peopleSystem;

        private readonly Dictionary<BoosterType, float> _timeLeft = new Dictionary<BoosterType, float>();
        private float _arrivingBusClients;

        /// <summary>
        /// Runs after every (re)start of the market, whose zones come back unboosted.
        /// </summary>
        public void Init()
        {
            _timeLeft.Clear();
            _arrivingBusClients = 0f;
        }

        public bool IsBoosted(BoosterType type)
        {
            return _timeLeft.TryGetValue(type, out var timeLeft) && timeLeft > 0f;
        }

        /// <summary>
        /// A booster that is already running is extended by the duration.
        /// </summary>
        public void StartBoost(BoosterType type, float duration)
        {
            if (IsBoosted(type))
            {
                _timeLeft[type] += duration;
                return;
            }

            _timeLeft[type] = duration;
            SetZonesBoosted(type, true);
        }

        public void Tick(float deltaTime)
        {
            if (IsBoosted(BoosterType.Bus))
            {
                TickBus(deltaTime);
            }

            foreach (var type in new List<BoosterType>(_timeLeft.Keys))
            {
                if (!IsBoosted(type))
                {
                    continue;
                }

                _timeLeft[type] -= deltaTime;

                if (!IsBoosted(type))
                {
                    SetZonesBoosted(type, false);
                }
                else if (type != BoosterType.Bus)
                {
                    // A zone built while its booster runs is boosted too, until the booster ends.
                    SetZonesBoosted(type, true);
                }
            }
        }

        private void TickBus(float deltaTime)
        {
            var busStop = _marketSystem.View.BusBoosterPoint;
            if (busStop == null)
            {
                return;
            }

            _arrivingBusClients += (float)(_marketSystem.parkingController.GetProduction() / 60.0) * deltaTime;

            while (_arrivingBusClients >= 1f)
            {
                _arrivingBusClients -= 1f;

                var client = _peopleSystem.CreateNormalClient();
                if (client == null)
                {
                    return;
                }

                client.StartFromBus(busStop.position);
            }
        }

        private void SetZonesBoosted(BoosterType type, bool boosted)
        {
            if (type == BoosterType.Bus)
            {
                _arrivingBusClients = 0f;
                return;
            }

            var model = _marketSystem.GetModel();
            foreach (var zone in model.zones.Values)
            {
                bool matches = type == BoosterType.Shops ? zone.isShop : zone.isCheckout;
                if (!matches || !zone.IsBuilt || zone.IsBoosted == boosted || !model.generatorControllers.TryGetValue(zone.id, out var controller))
                {
                    continue;
                }

                if (boosted)
                {
                    controller.StartBoost();
                }
                else
                {
                    controller.FinishBoost();
                }
            }
        }
    }
}
