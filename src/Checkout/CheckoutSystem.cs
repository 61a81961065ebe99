/*
 * Spreads customers from the market's checkout queue over the registered counters and sums their
 * output. PlacePeopleOnCheckouts drains that queue and puts each person on the shortest counter
 * that can still accept people. Anyone left over is sent away angry, or put back in the market
 * queue while the first counter is boosted. The remaining methods count the counters the
 * configuration unlocks, find a counter requirement that is still pending, and count the counters
 * built in sequence.
 */
using System.Collections.Generic;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.People;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Checkout
{
    public class CheckoutSystem : MonoBehaviour
    {
        [Inject]
        private MarketSystem _marketSystem;

        [Inject]
        private PeopleSystem _peopleSystem;

        [Inject]
        private MarketGameStaticModel _gameStaticModel;

        private List<CheckoutController> _controllers = new List<CheckoutController>();

        private List<int> _peopleKeepWaiting = new List<int>();

        public void PlacePeopleOnCheckouts()
        {
            _peopleKeepWaiting.Clear();

            int codePeople;
            // Fetches the next id, removes the first queue entry, and loops until -1 signals an
            // empty queue.
            while ((codePeople = _marketSystem.GetNextCheckoutInQueue()) != -1)
            {
                PeopleController people = _peopleSystem.GetControllerFor(codePeople);

                _marketSystem.RemoveFirstCheckoutQueue();


                if (!TryToPlace(people))
                {
                    // Whether unplaced people wait or leave is decided by the boost of the first
                    // registered counter alone.
                    if (!_controllers[0].BoosActive())
                        people.ExitMarketAngry();
                    else
                        _peopleKeepWaiting.Add(codePeople);
                }
            }

            // Kept people are queued again only after the loop, because adding them inside it
            // would make the while loop fetch them again.
            for (int i = 0; i < _peopleKeepWaiting.Count; i++)
            {
                _marketSystem.AddToCheckoutQueue(_peopleKeepWaiting[i]);
            }
        }

        private bool TryToPlace(PeopleController people)
        {
            CheckoutController chooseChecks = null;

            int lastQueue = int.MaxValue;

            foreach (CheckoutController checkouts in _controllers)
            {
                bool canPlaceInQueue = checkouts.CanPlaceNew();
                int queSize = checkouts.GetQueueSize();

                // The strict less-than sends ties to the earlier counter: queues of 2, 1 and 1
                // pick the second.
                if (canPlaceInQueue && queSize < lastQueue)
                {
                    lastQueue = queSize;
                    chooseChecks = checkouts;
                }
            }

            if (chooseChecks != null)
            {
                chooseChecks.Place(people);

                return true;
            }

            return false;
        }

        public void AddCheckout(GeneratorControllerBase gen)
        {
            // The cast throws InvalidCastException for any generator that is not a
            // CheckoutController.
            _controllers.Add((CheckoutController) gen);
        }

        /// <summary>
        /// Forgets every counter when the generators go back to the pool.
        /// </summary>
        public void RemoveAllCheckouts()
        {
            _controllers.Clear();
        }

        public double GetCheckoutsClientPerMin()
        {
            double totalProductFromCheckouts = 0;

            foreach (CheckoutController checkouts in _controllers)
            {
                // Sums customers per minute only; GetGoldPerMin weights the same values by ticket
                // price.
                totalProductFromCheckouts += checkouts.GetCurrentProduction();
            }

            return totalProductFromCheckouts;
        }

        public double GetGoldPerMin()
        {
            double totalGoldPerMin = 0;

            foreach (CheckoutController checkouts in _controllers)
            {
                double currentPeoplePerMin = checkouts.GetCurrentProduction();

                double ticketCost = checkouts.GetTicketCost();

                // For each counter, customers per minute times ticket price: 3 per minute at a
                // price of 10 adds 30.
                totalGoldPerMin += currentPeoplePerMin * ticketCost;
            }

            return totalGoldPerMin;
        }

        public int GetCurrentMaxCashiers()
        {
            int maxCashiers = 0;

            // The loop runs from 1 up to maxCashiers, stops at the first missing entry, and counts
            // entries that need nothing or whose required generator has a level above zero.
            for (int i = 1; i <= MarketConfigurationStaticModel.maxCashiers; i++)
            {
                GeneratorStaticModel securityStaticModel = _gameStaticModel.GetGeneratorStaticModel("SECURITY" + i);

                if (securityStaticModel == null)
                    break;

                string requirementId = securityStaticModel.requirement;

                if (requirementId == "none")
                {
                    maxCashiers++;
                    continue;
                }

                GeneratorModel generatorModel = _marketSystem.GetGeneratorModel(requirementId);

                if (generatorModel != null && generatorModel.level > 0)
                    maxCashiers++;
            }

            return maxCashiers;
        }

        public GeneratorStaticModel GetFirstRequerimentForNextCheckout()
        {
            // Unlike the count above, gaps are skipped; returns the first entry still locked, or
            // null if none is.
            for (int i = 1; i <= MarketConfigurationStaticModel.maxCashiers; i++)
            {
                GeneratorStaticModel securityStaticModel = _gameStaticModel.GetGeneratorStaticModel("SECURITY" + i);

                if (securityStaticModel == null)
                    continue;

                string requirementId = securityStaticModel.requirement;

                if (requirementId != "none")
                {
                    GeneratorModel generatorModel = _marketSystem.GetGeneratorModel(requirementId);

                    if (generatorModel == null || generatorModel.level == 0)
                        return securityStaticModel;
                }
            }

            return null;
        }

        public int GetCurrentCountCashiers()
        {
            // Counts counters whose generator model exists with a level above zero and stops at
            // the first gap: levels 2, 1 and 0 for SECURITY1 to SECURITY3 return 2.
            for (int i = 1; i <= MarketConfigurationStaticModel.maxCashiers; i++)
            {
                GeneratorModel generatorModel = _marketSystem.GetGeneratorModel("SECURITY" + i);

                if (generatorModel == null || generatorModel.level <= 0)
                    return i - 1;
            }

            // Reached only when every counter up to maxCashiers is built.
            return MarketConfigurationStaticModel.maxCashiers;
        }
    }
}
