using System.Collections.Generic;
using UnityEngine;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Generators;

namespace Zaltanix.IdleMarket.Parking
{
    /// <summary>
    /// The PARKING zone. While the market allows car spawning it sends cars in at the parking's
    /// production (clients per minute), gives each a surface slot or else an underground place,
    /// and offers the car routes and the walking paths between the parking and the market.
    /// </summary>
    public class ParkingController : GeneratorControllerBase
    {
        [Header("Cars")]
        [Tooltip("First point is where cars appear; the last one is on the parking lane.")]
        [SerializeField] private Transform[] _carEntryPath = new Transform[0];
        [Tooltip("From the parking lane out of the map.")]
        [SerializeField] private Transform[] _carExitPath = new Transform[0];
        [SerializeField] private ParkingSlot[] _slots = new ParkingSlot[0];
        [SerializeField] private ParkingSlot _vipSlot;
        [SerializeField] private Transform _undergroundEntrance;
        [SerializeField] private int _undergroundSlotsCount;
        [SerializeField] private int _minPeoplePerCar = 1;
        [SerializeField] private int _maxPeoplePerCar = 3;

        [Header("People")]
        [Tooltip("From the parking sidewalk to the market entry.")]
        [SerializeField] private Transform[] _sidewalkToMarketPath = new Transform[0];
        [SerializeField] private Transform[] _undergroundToMarketPath = new Transform[0];
        [SerializeField] private Transform _undergroundManPoint;
        [SerializeField] private Transform _vipClientPoint;

        [Header("Security")]
        [SerializeField] private GameObject _camerasVisual;
        [SerializeField] private GameObject _securityVisual;

        private bool[] _undergroundTaken = new bool[0];
        private float _arrivingPeople;
        private int _nextCarPeople;

        public int TotalSlotsCount => _slots.Length + _undergroundSlotsCount;

        public int AvailableSlotsCount
        {
            get
            {
                int count = 0;
                foreach (var slot in _slots)
                {
                    if (slot.IsFree) count++;
                }

                foreach (var taken in _undergroundTaken)
                {
                    if (!taken) count++;
                }

                return count;
            }
        }

        public bool HasAvailableSlot => AvailableSlotsCount > 0;

        public Vector3 VipClientPoint => _vipClientPoint.position;
        public ParkingSlot VipSlot => _vipSlot;
        public Vector3 CarSpawnPosition => _carEntryPath[0].position;
        public Vector3 UndergroundEntrancePosition => _undergroundEntrance.position;

        public Vector3 OutsidePosition =>
            _carExitPath.Length > 0 ? _carExitPath[_carExitPath.Length - 1].position : CarSpawnPosition;

        /// <summary>
        /// Runs again on every parking upgrade, so the places held by cars are kept.
        /// </summary>
        public override void Init(GeneratorModel model)
        {
            base.Init(model);

            if (_undergroundTaken.Length != _undergroundSlotsCount)
            {
                _undergroundTaken = new bool[_undergroundSlotsCount];
            }

            if (_nextCarPeople <= 0)
            {
                _nextCarPeople = CalculateRandomPeopleAmount();
            }

            RefreshSecurityVisual();
        }

        /// <summary>
        /// Frees every place before the controller goes back to the pool; its cars are gone by then.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            foreach (var slot in _slots)
            {
                slot.Car = null;
            }

            _undergroundTaken = new bool[_undergroundSlotsCount];
            _arrivingPeople = 0f;
            _nextCarPeople = 0;
        }

        /// <summary>
        /// Arriving clients build up at the production rate; once enough for the next car have
        /// arrived and a place is free, the car is sent in. While the parking is full they wait.
        /// </summary>
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if (!_marketSystem.IsCarSpawnEnabled)
            {
                return;
            }

            _arrivingPeople += (float)(GetProduction() / 60.0) * deltaTime;

            if (_arrivingPeople < _nextCarPeople)
            {
                return;
            }

            if (!HasAvailableSlot)
            {
                _arrivingPeople = _nextCarPeople;
                return;
            }

            _arrivingPeople -= _nextCarPeople;
            _marketSystem.CreateNormalCarWithPeople(_nextCarPeople);
            _nextCarPeople = CalculateRandomPeopleAmount();
        }

        /// <summary>
        /// Clients per minute the parking brings.
        /// </summary>
        public double GetProduction()
        {
            return _model.GetCurrentProduction();
        }

        /// <summary>
        /// A car that would bring one person brings two with the FAMILY research's probability.
        /// </summary>
        public int CalculateRandomPeopleAmount()
        {
            int people = Random.Range(_minPeoplePerCar, _maxPeoplePerCar + 1);
            return people < 2 && Random.Range(0f, 1f) < _marketSystem.GetModel().Research.probailityTwoPeopleInside ? 2 : people;
        }

        public float GetParkingRating()
        {
            return _marketSystem.ShopRatingSystem.CalculateRating(_model);
        }

        public void RefreshSecurityVisual()
        {
            if (_camerasVisual != null)
            {
                _camerasVisual.SetActive(_model.camerasBought >= 1);
            }

            if (_securityVisual != null)
            {
                _securityVisual.SetActive(_model.securityBought >= 1);
            }
        }

        /// <summary>
        /// Gives the car the first free surface slot, else the first free underground place.
        /// Returns false when the parking is full.
        /// </summary>
        public bool TryTakeSlot(CarModel car)
        {
            for (int i = 0; i < _slots.Length; i++)
            {
                if (_slots[i].IsFree)
                {
                    _slots[i].Car = car;
                    car.UsedSlot = _slots[i];
                    car.parkingSlotIndex = i;
                    return true;
                }
            }

            for (int i = 0; i < _undergroundTaken.Length; i++)
            {
                if (!_undergroundTaken[i])
                {
                    _undergroundTaken[i] = true;
                    car.parkingSlotIndex = CarModel.PARKING_SLOT_UNDERGROUND;
                    car.undergroundParkingSlotIndex = i;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The slot was taken when assigned, so arriving in it changes nothing.
        /// </summary>
        public void OnCarParkInSurfaceSlotFinished(CarModel car)
        {
        }

        /// <summary>
        /// The slot is free for the next car as soon as this one is back on the lane.
        /// </summary>
        public void OnCarStartsParkingOutOfSurfaceSlot(CarModel car)
        {
            car.UsedSlot.Car = null;
        }

        /// <summary>
        /// The place was taken when assigned, so arriving in it changes nothing.
        /// </summary>
        public void OnCarEntersUndergroundParking(int undergroundSlotIndex)
        {
        }

        public void OnCarLeavesUndergroundParking(int undergroundSlotIndex)
        {
            _undergroundTaken[undergroundSlotIndex] = false;
        }

        public List<Vector3> CreateCarPathToLane()
        {
            var path = new List<Vector3>();
            for (int i = 1; i < _carEntryPath.Length; i++)
            {
                path.Add(_carEntryPath[i].position);
            }

            return path;
        }

        public List<Vector3> CreateCarPathToUnderground()
        {
            var path = CreateCarPathToLane();
            path.Add(_undergroundEntrance.position);
            return path;
        }

        public List<Vector3> CreateCarPathOut()
        {
            return ToPositions(_carExitPath);
        }

        /// <summary>
        /// Where passengers of a surface slot get out; an unknown slot gives the parking sidewalk.
        /// </summary>
        public Vector3 GetSlotStartManPosition(int slotIndex)
        {
            if (slotIndex >= 0 && slotIndex < _slots.Length)
            {
                return _slots[slotIndex].ManPosition;
            }

            return _sidewalkToMarketPath[0].position;
        }

        public Vector3 GetUndergroundStartManPosition()
        {
            return _undergroundManPoint.position;
        }

        public List<Vector3> CreatePathFromSlotToMarket(int slotIndex)
        {
            return ToPositions(_sidewalkToMarketPath);
        }

        public List<Vector3> CreatePathFromMarketToSlot(int slotIndex)
        {
            var path = CreatePathFromMarketToSidewalk();
            path.Add(GetSlotStartManPosition(slotIndex));
            return path;
        }

        public List<Vector3> CreatePathFromMarketToVIPCar()
        {
            var path = CreatePathFromMarketToSidewalk();
            path.Add(_vipSlot.ManPosition);
            return path;
        }

        public List<Vector3> CreatePathToMoveFromUndergroundToMarket()
        {
            return ToPositions(_undergroundToMarketPath);
        }

        public List<Vector3> CreatePathToMoveFromMarketToUndergroundParking()
        {
            var path = ToPositions(_undergroundToMarketPath);
            path.Reverse();
            path.Add(_undergroundManPoint.position);
            return path;
        }

        private List<Vector3> CreatePathFromMarketToSidewalk()
        {
            var path = ToPositions(_sidewalkToMarketPath);
            path.Reverse();
            return path;
        }

        private static List<Vector3> ToPositions(Transform[] points)
        {
            var path = new List<Vector3>(points.Length);
            foreach (var point in points)
            {
                path.Add(point.position);
            }

            return path;
        }
    }
}
