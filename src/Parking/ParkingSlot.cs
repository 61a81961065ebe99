using UnityEngine;
using Zaltanix.IdleMarket.Cars;

namespace Zaltanix.IdleMarket.Parking
{
    /// <summary>
    /// One parking place. Its own position is where the car stands; the lane point is where the car
    /// turns in from, and the man point is where passengers get out.
    /// </summary>
    public class ParkingSlot : MonoBehaviour
    {
        [SerializeField] private Transform _lanePoint;
        [SerializeField] private Transform _manPoint;

        public Vector3 CarPosition => transform.position;
        public Vector3 LanePosition => _lanePoint.position;
        public Vector3 ManPosition => _manPoint.position;

        /// <summary>
        /// Car that took the slot, from the moment it is assigned until it backs out; null when free.
        /// </summary>
        public CarModel Car { get; set; }

        public bool IsFree => Car == null;
    }
}
