using System;
using UnityEngine;
using Zenject;
using Zaltanix.IdleMarket.Market;

namespace Zaltanix.IdleMarket.Cars
{
    /// <summary>
    /// Visual side of a car: takes a parking place, drives in and out through its
    /// CarMovementView and reports the park-in, park-out and leave moments to its controller.
    /// </summary>
    public class CarView : MonoBehaviour
    {
        [SerializeField] protected CarMovementView _car;
        [SerializeField] private GameObject _visualObject;
        [SerializeField] private MeshFilter _bodyMesh;

        [Inject] protected MarketSystem _marketSystem;

        public Action<CarView> OnClicked;
        public Action OnParkInSlotFinished;
        public Action OnParkOutOfSlotFinised;

        /// <summary>
        /// Set once the car has left the parking and reached the end of its way out.
        /// </summary>
        public bool hasArrivedToZone;

        protected bool goingToParking;
        protected CarModel _model;

        private CarAnimatorBinder _binder;

        public GameObject VisualObject => _visualObject;

        public bool IsCarParked => _model != null && _model.IsParked;

        public void Initialize(CarModel model)
        {
            _model = model;
            _model.Owner = this;
            goingToParking = false;
            hasArrivedToZone = false;
            _car.Initialize(model);
            _visualObject.SetActive(true);

            _binder = GetComponentInChildren<CarAnimatorBinder>();
            if (_binder != null)
            {
                _binder.OnClicked = () => OnClicked?.Invoke(this);
            }
        }

        /// <summary>
        /// Picks one of the scene's car meshes, if it offers any.
        /// </summary>
        public void ApplyVisuals(CarSystem.Visuals visuals)
        {
            if (_bodyMesh != null && visuals != null && visuals.carMeshes != null && visuals.carMeshes.Length > 0)
            {
                _bodyMesh.mesh = visuals.carMeshes[UnityEngine.Random.Range(0, visuals.carMeshes.Length)];
            }
        }

        public void Tick(float deltaTime)
        {
            _car.Tick(deltaTime);
        }

        public void SpawnCar()
        {
            hasArrivedToZone = false;
            _visualObject.SetActive(true);
            _car.PlaceAtSpawn();
        }

        /// <summary>
        /// Takes a surface slot, else an underground place. Without either the car drives through
        /// the parking and false is returned.
        /// </summary>
        public virtual bool EnterParking()
        {
            goingToParking = true;

            if (!_marketSystem.parkingController.TryTakeSlot(_model))
            {
                _car.DriveThroughParking(FinishParking);
                return false;
            }

            if (_model.IsParkingSlotUnderground)
            {
                _car.GoToUndergroundParking(FinishParking);
            }
            else
            {
                _car.GoToSlot(_model.UsedSlot, FinishParking);
            }

            return true;
        }

        /// <summary>
        /// An underground car reports its park-out at once, as it reappears at the entrance; a
        /// surface car reports it once it is back on the lane.
        /// </summary>
        public virtual void ExitParking()
        {
            hasArrivedToZone = false;

            if (_model.IsParkingSlotUnderground)
            {
                OnParkOutOfSlotFinised?.Invoke();
                _car.LeaveUndergroundParking(OnLeaveParkingFinished);
            }
            else if (_model.UsedSlot != null)
            {
                _car.LeaveSlot(_model.UsedSlot, () => OnParkOutOfSlotFinised?.Invoke(), OnLeaveParkingFinished);
            }
            else
            {
                OnLeaveParkingFinished();
            }
        }

        /// <summary>
        /// Completes the current movement at once with the same callbacks the drive would run.
        /// </summary>
        public virtual void ForcePark()
        {
            switch (_car.TravelPhase)
            {
                case CarMovementView.Phase.TravelingToSlot:
                case CarMovementView.Phase.ParkingIn:
                    _car.FinishCurrentTravelInstantly();
                    if (_model.IsParkingSlotUnderground)
                    {
                        _car.ParkUndergroundInstantly();
                    }
                    else if (_model.UsedSlot != null)
                    {
                        _car.ParkInSlotInstantly(_model.UsedSlot);
                    }
                    else
                    {
                        _car.PlaceOutsideParking();
                    }
                    FinishParking();
                    break;
                case CarMovementView.Phase.ParkingOut:
                    _car.PlaceOutsideParking();
                    OnParkOutOfSlotFinised?.Invoke();
                    OnLeaveParkingFinished();
                    break;
                case CarMovementView.Phase.TravelingOutOfParking:
                    _car.PlaceOutsideParking();
                    if (goingToParking)
                    {
                        FinishParking();
                    }
                    else
                    {
                        OnLeaveParkingFinished();
                    }
                    break;
            }
        }

        public bool IsParkingFinished()
        {
            return !goingToParking;
        }

        public void Dispose()
        {
            _car.Stop();
            if (_binder != null)
            {
                _binder.OnClicked = null;
            }
            OnClicked = null;
            OnParkInSlotFinished = null;
            OnParkOutOfSlotFinised = null;
            _model = null;
        }

        protected void OnLeaveParkingFinished()
        {
            hasArrivedToZone = true;
        }

        /// <summary>
        /// The park-in callback runs only for a car that holds a place.
        /// </summary>
        private void FinishParking()
        {
            goingToParking = false;

            if (_model.HasParkingSlot)
            {
                OnParkInSlotFinished?.Invoke();
            }
        }
    }
}
