using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Parking;

namespace Zaltanix.IdleMarket.Cars
{
    /// <summary>
    /// Drives one car along the parking's routes at a constant speed and keeps the travel phase in
    /// the car model. It moves only when ticked, so a paused game stops the cars.
    /// </summary>
    public class CarMovementView : MonoBehaviour
    {
        public enum Phase
        {
            OutsideParking,
            TravelingToSlot,
            TravelingToVipSlot,
            ParkingIn,
            Parked,
            ParkedUnderground,
            ParkingOut,
            TravelingOutOfParking
        }

        [SerializeField] private float _speed = 6f;

        [Inject] private MarketSystem _marketSystem;

        private CarModel _model;
        private readonly List<Vector3> _path = new List<Vector3>();
        private int _pathIndex;
        private Action _onTravelFinished;

        public Phase TravelPhase
        {
            get { return _model.TravelPhase; }
            private set { _model.TravelPhase = value; }
        }

        private ParkingController Parking => _marketSystem.parkingController;

        public void Initialize(CarModel model)
        {
            _model = model;
            Stop();
            TravelPhase = Phase.OutsideParking;
        }

        /// <summary>
        /// Advances along the current path; reaching its end runs the travel's callback once.
        /// </summary>
        public void Tick(float deltaTime)
        {
            float step = _speed * deltaTime;

            while (_pathIndex < _path.Count)
            {
                Vector3 position = transform.position;
                Vector3 target = _path[_pathIndex];
                float distance = Vector3.Distance(position, target);

                if (distance > 0f)
                {
                    transform.forward = (target - position) * (1f / distance);
                }

                if (distance > step)
                {
                    transform.position = position + (target - position) * (step / distance);
                    return;
                }

                transform.position = target;
                step -= distance;
                _pathIndex++;
            }

            if (_path.Count > 0)
            {
                var onFinished = _onTravelFinished;
                Stop();
                onFinished?.Invoke();
            }
        }

        public void PlaceAtSpawn()
        {
            Stop();
            transform.position = Parking.CarSpawnPosition;
            TravelPhase = Phase.OutsideParking;
        }

        public void PlaceOutsideParking()
        {
            Stop();
            transform.position = Parking.OutsidePosition;
            TravelPhase = Phase.OutsideParking;
        }

        /// <summary>
        /// Drives to the lane in front of the slot and then into it.
        /// </summary>
        public void GoToSlot(ParkingSlot slot, Action onParked)
        {
            GoToSlot(slot, Phase.TravelingToSlot, onParked);
        }

        public void GoToVipParkingSlot(Action onParked)
        {
            GoToSlot(Parking.VipSlot, Phase.TravelingToVipSlot, onParked);
        }

        /// <summary>
        /// The car stops at the underground entrance, where it waits hidden.
        /// </summary>
        public void GoToUndergroundParking(Action onParked)
        {
            Travel(Phase.TravelingToSlot, Parking.CreateCarPathToUnderground(), () =>
            {
                TravelPhase = Phase.ParkedUnderground;
                onParked?.Invoke();
            });
        }

        /// <summary>
        /// For a car that found no place: it drives in and straight out again.
        /// </summary>
        public void DriveThroughParking(Action onFinished)
        {
            Travel(Phase.TravelingToSlot, Parking.CreateCarPathToLane(), () => LeaveParking(onFinished));
        }

        /// <summary>
        /// Backs out to the lane (onParkedOut), then drives out of the map (onLeft).
        /// </summary>
        public void LeaveSlot(ParkingSlot slot, Action onParkedOut, Action onLeft)
        {
            Travel(Phase.ParkingOut, new List<Vector3> { slot.LanePosition }, () =>
            {
                onParkedOut?.Invoke();
                LeaveParking(onLeft);
            });
        }

        public void LeaveParkingFromVipSlot(Action onLeft)
        {
            LeaveSlot(Parking.VipSlot, null, onLeft);
        }

        public void LeaveUndergroundParking(Action onLeft)
        {
            LeaveParking(onLeft);
        }

        public void ParkInSlotInstantly(ParkingSlot slot)
        {
            Stop();
            transform.position = slot.CarPosition;
            TravelPhase = Phase.Parked;
        }

        public void ParkInVipSlotInstantly()
        {
            ParkInSlotInstantly(Parking.VipSlot);
        }

        public void ParkUndergroundInstantly()
        {
            Stop();
            transform.position = Parking.UndergroundEntrancePosition;
            TravelPhase = Phase.ParkedUnderground;
        }

        /// <summary>
        /// Jumps to the end of the current path and drops its callback; the caller decides what
        /// follows.
        /// </summary>
        public void FinishCurrentTravelInstantly()
        {
            if (_path.Count > 0)
            {
                transform.position = _path[_path.Count - 1];
            }

            Stop();
        }

        public void Stop()
        {
            _path.Clear();
            _pathIndex = 0;
            _onTravelFinished = null;
        }

        private void GoToSlot(ParkingSlot slot, Phase travelPhase, Action onParked)
        {
            var path = Parking.CreateCarPathToLane();
            path.Add(slot.LanePosition);

            Travel(travelPhase, path, () =>
                Travel(Phase.ParkingIn, new List<Vector3> { slot.CarPosition }, () =>
                {
                    TravelPhase = Phase.Parked;
                    onParked?.Invoke();
                }));
        }

        private void LeaveParking(Action onLeft)
        {
            Travel(Phase.TravelingOutOfParking, Parking.CreateCarPathOut(), () =>
            {
                PlaceOutsideParking();
                onLeft?.Invoke();
            });
        }

        /// <summary>
        /// An empty path finishes at once.
        /// </summary>
        private void Travel(Phase phase, List<Vector3> path, Action onFinished)
        {
            Stop();
            TravelPhase = phase;

            if (path.Count == 0)
            {
                onFinished?.Invoke();
                return;
            }

            _path.AddRange(path);
            _onTravelFinished = onFinished;
        }
    }
}
