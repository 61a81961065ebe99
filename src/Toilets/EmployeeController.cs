using System.Collections.Generic;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.People;

namespace Zaltanix.IdleMarket.Toilets
{
    /// <summary>
    /// One hired employee of a shop and its cabin: calls a cabin-load of customers, seats them,
    /// runs the ride on its EmployeeModel timer and lets them out again. The customers report each
    /// step back through CustomerArrived, CustomerArrivedToSeat and CustomerLeaveCabin.
    /// </summary>
    public class EmployeeController
    {
        private enum EPhase
        {
            FREE,
            CALLING,
            SEATING,
            RIDING,
            LEAVING
        }

        private readonly GeneratorController _generator;
        private readonly List<PeopleController> _riders = new List<PeopleController>();
        private EPhase _phase;
        private int _reported;
        private float _rideDuration;

        public int Index { get; }
        public EmployeeModel Model { get; }
        public bool IsFree => _phase == EPhase.FREE;

        public EmployeeController(GeneratorController generator, int index, EmployeeModel model)
        {
            _generator = generator;
            Index = index;
            Model = model;
        }

        internal void Board(List<PeopleController> riders)
        {
            _riders.Clear();
            _riders.AddRange(riders);
            _phase = EPhase.CALLING;
            _reported = 0;

            var position = _generator.View.GetCostumerPosition(Index);
            foreach (var rider in riders)
            {
                rider.ComeToEmployee(this, position);
            }
        }

        /// <summary>
        /// Counts the riders reaching the employee; when all are there they jump into the seats.
        /// Arrivals reported while seated are ignored.
        /// </summary>
        public void CustomerArrived()
        {
            if (_phase != EPhase.CALLING || ++_reported < _riders.Count)
            {
                return;
            }

            _phase = EPhase.SEATING;
            _reported = 0;

            var view = _generator.View;
            var leavePosition = view.GetLeaveCabinPosition();
            for (int i = 0; i < _riders.Count; i++)
            {
                _riders[i].SitOncabin(this, view.GetCostumerSeat(Index, i), leavePosition,
                    _generator.CabinJumpInterval * (i + 1));
            }
        }

        /// <summary>
        /// The ride starts when the last rider is seated.
        /// </summary>
        public void CustomerArrivedToSeat()
        {
            if (_phase != EPhase.SEATING || ++_reported < _riders.Count)
            {
                return;
            }

            _phase = EPhase.RIDING;
            _rideDuration = _generator.GetRideDuration(true);
            Model.timeToEndProduction = _rideDuration;
            _generator.OnRideStarted(this, _rideDuration);
        }

        /// <summary>
        /// The employee is free again when the last rider has left the cabin.
        /// </summary>
        public void CustomerLeaveCabin()
        {
            if (_phase != EPhase.LEAVING || ++_reported < _riders.Count)
            {
                return;
            }

            _phase = EPhase.FREE;
            _riders.Clear();
            _generator.View.UnactivateObjects(Index);
        }

        internal void Tick(float deltaTime)
        {
            if (_phase != EPhase.RIDING)
            {
                return;
            }

            Model.timeToEndProduction -= deltaTime;
            if (Model.timeToEndProduction > 0)
            {
                // Goes from 1 down toward 0, like the checkout widget.
                _generator.OnRideProgress(this, Model.timeToEndProduction / _rideDuration);
                return;
            }

            Model.timeToEndProduction = 0;
            _phase = EPhase.LEAVING;
            _reported = 0;
            _generator.OnRideFinished(this, _riders);
        }

        internal void EndRideNow()
        {
            if (_phase == EPhase.RIDING)
            {
                Model.timeToEndProduction = 0;
            }
        }
    }
}
