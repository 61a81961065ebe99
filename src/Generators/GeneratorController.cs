using System.Collections.Generic;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Toilets;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Generators
{
    /// <summary>
    /// Shop: takes customers who have not visited it from the waiting zone, sells each a ticket at
    /// the first customer point and queues them; every hired employee then takes a cabin-load on a
    /// ride. After the ride the customers go back to the waiting zone, or to a toilet.
    /// </summary>
    public class GeneratorController : GeneratorControllerBase
    {
        [Inject]
        private ToiletSystem _toiletSystem;

        /// <summary>
        /// Seconds between two customers jumping into, or out of, the same cabin.
        /// </summary>
        [SerializeField]
        private float _cabinJumpInterval = 0.2f;

        private readonly List<EmployeeController> _employees = new List<EmployeeController>();

        internal float CabinJumpInterval => _cabinJumpInterval;

        public override void Init(GeneratorModel model)
        {
            // A new model (after an evolution) starts with new employees; a re-init after hiring
            // keeps the running ones.
            if (model != _model)
            {
                _employees.Clear();
            }

            base.Init(model);
            RefreshEmployees();
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if (!_model.IsBuilt)
            {
                return;
            }

            RefreshEmployees();
            CallCustomers();

            foreach (var employee in _employees)
            {
                if (employee.IsFree)
                {
                    TryBoard(employee);
                }

                employee.Tick(deltaTime);
            }
        }

        public override void GoToShopNow(PeopleController people)
        {
            people.MarkHasVisited(_model.bitId);
            _model.peopleQueue.Add(people);
            people.ComeToShopNow(this, GetQueuePosition(_model.peopleQueue.Count - 1));
        }

        /// <summary>
        /// The ticket money was already credited to the market by the customer.
        /// </summary>
        public override void ComeToQueueFromTicket(PeopleController people, double cashProduction)
        {
            MessageBus.Notify(new PeopleBuyTicketEvent());
            people.ComeToShop(this, GetQueuePosition(_model.peopleQueue.IndexOf(people)));
        }

        public override void Reset()
        {
            base.Reset();
            _employees.Clear();
        }

        /// <summary>
        /// A boost ends every running ride at once.
        /// </summary>
        protected override void OnBoostStarted()
        {
            foreach (var employee in _employees)
            {
                employee.EndRideNow();
            }
        }

        internal void OnRideStarted(EmployeeController employee, float duration)
        {
            _view.PlayAmusementAnimations(duration);
            (_view as GeneratorView)?.StartProduction(employee.Index);
            MessageBus.Notify(new PeopleBuyProductStartedEvent());
        }

        internal void OnRideProgress(EmployeeController employee, float progress)
        {
            (_view as GeneratorView)?.UpdateProductionStatus(employee.Index, progress);
        }

        /// <summary>
        /// Each rider gets the shop's production added to their value, then leaves the cabin one
        /// after the other; leaving sends them to the waiting zone or the toilet queue.
        /// </summary>
        internal void OnRideFinished(EmployeeController employee, List<PeopleController> riders)
        {
            (_view as GeneratorView)?.EndProduction(employee.Index);

            for (int i = 0; i < riders.Count; i++)
            {
                _marketSystem.PeopleDispatched(riders[i].GetId(), _model.GetCurrentProduction(), false);
                riders[i].LeaveCabin(_cabinJumpInterval * (i + 1), _toiletSystem.ShouldGoToToilet(), employee);
            }

            MessageBus.Notify(new PeopleBuyProductFinishedEvent());
        }

        private void RefreshEmployees()
        {
            // shopEmployees grows to TotalEmployees on access.
            var employeeModels = _model.shopEmployees;
            for (int i = _employees.Count; i < _model.TotalEmployees; i++)
            {
                _employees.Add(new EmployeeController(this, i, employeeModels[i]));
            }
        }

        /// <summary>
        /// Fills the queue from the waiting zone; each customer walks to the ticket point first.
        /// </summary>
        private void CallCustomers()
        {
            while (_model.peopleQueue.Count < _model.ShopQueueMaxLenght)
            {
                PeopleController customer = _marketSystem.GetCustomer(_model.bitId);
                if (customer == null)
                {
                    return;
                }

                customer.MarkHasVisited(_model.bitId);
                _model.peopleQueue.Add(customer);
                customer.ComeToTicket(this, _model, _view.GetCostumerPosition(0));
            }
        }

        /// <summary>
        /// Boards the customers standing in the queue once they fill the cabin, or once nobody
        /// else in the queue is still on the way.
        /// </summary>
        private void TryBoard(EmployeeController employee)
        {
            int capacity = _view.GetCabinCapacity(employee.Index);
            var riders = new List<PeopleController>();
            foreach (var people in _model.peopleQueue)
            {
                if (riders.Count == capacity)
                {
                    break;
                }

                if (people.IsArrivedToShopQueue())
                {
                    riders.Add(people);
                }
            }

            if (riders.Count == 0 || (riders.Count < capacity && riders.Count < _model.peopleQueue.Count))
            {
                return;
            }

            foreach (var rider in riders)
            {
                _model.peopleQueue.Remove(rider);
            }

            employee.Board(riders);
            MoveQueueUp((people, position) => people.ComeToShop(this, position));
        }
    }
}
