using System.Collections.Generic;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.People;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Toilets
{
    /// <summary>
    /// Keeps, in arrival order, the customers waiting for a toilet until a toilet takes them.
    /// </summary>
    public class ToiletSystem
    {
        /// <summary>
        /// Percent of riders who want a toilet, the same share MarketSystem.PopulateMarket sends to
        /// toilets.
        /// </summary>
        private const int TOILET_CHANCE = 20;

        [Inject]
        private MarketSystem _marketSystem;

        private readonly List<int> _waitingIds = new List<int>();

        public void AddToToiletQueue(int peopleId)
        {
            if (!_waitingIds.Contains(peopleId))
            {
                _waitingIds.Add(peopleId);
            }
        }

        public void RemoveFromWaitingWC(int peopleId)
        {
            _waitingIds.Remove(peopleId);
        }

        /// <summary>
        /// Hands out and removes the first customer still waiting for a toilet. Ids of people gone
        /// or no longer waiting are dropped on the way.
        /// </summary>
        public PeopleController GetCustomer()
        {
            while (_waitingIds.Count > 0)
            {
                var customer = _marketSystem.PeopleSystem.GetControllerFor(_waitingIds[0]);
                _waitingIds.RemoveAt(0);
                if (customer != null && customer.GetModel().status == PeopleModel.eStatus.WAITING_WC)
                {
                    return customer;
                }
            }

            return null;
        }

        /// <summary>
        /// Rolls whether a customer leaving a ride goes to the toilet; never when none is built.
        /// </summary>
        public bool ShouldGoToToilet()
        {
            if (Random.Range(0, 100) >= TOILET_CHANCE)
            {
                return false;
            }

            foreach (var zone in _marketSystem.GetModel().zones.Values)
            {
                if (zone.isToilet && zone.IsBuilt)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
