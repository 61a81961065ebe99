/*
 * Plain data for one car: its passengers, slot indexes, VIP flag, return count and movement phase,
 * read and changed by the car controller and the parking code.
 */
using System.Collections.Generic;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Parking;
using Zaltanix.IdleMarket.Market;

namespace Zaltanix.IdleMarket.Cars
{
    public class CarModel
    {
        /// <summary>
        /// parkingSlotIndex uses -1 for an underground slot and -2 for no slot, so HasParkingSlot
        /// is also true for underground cars.
        /// </summary>
        public const int PARKING_SLOT_UNDERGROUND = -1;

        public const int NO_PARKING_SLOT_INDEX = -2;

        public const int PARKING_BUS_STOP = 1000;


        public int id;
        public List<PeopleController> peopleInside = new List<Zaltanix.IdleMarket.People.PeopleController>();
        public int parkingSlotIndex = NO_PARKING_SLOT_INDEX;
        public int undergroundParkingSlotIndex = NO_PARKING_SLOT_INDEX;
        public bool isVIP;
        public int returnedPeopleCount;

        public bool IsParkingSlotUnderground
        {
            get
            {
                return parkingSlotIndex == PARKING_SLOT_UNDERGROUND;
            }
        }

		public CarView Owner { get; set; }

		public string Id
		{
			get
			{
				// An id of 7 gives "Car_7".
				return "Car_" + id;
			}
		}

        public bool HasParkingSlot
        {
			get { return parkingSlotIndex != NO_PARKING_SLOT_INDEX; }
        }

		public bool IsParked
		{
            // True when parked in a surface slot or underground, judged by the movement phase
            // alone.
            get { return TravelPhase == CarMovementView.Phase.Parked || TravelPhase == CarMovementView.Phase.ParkedUnderground; }
		}

		public bool IsParkedFacingRight { get; set;}
		public bool IsParkedFacingLeft { get; set;}

        public CarModel(int id)
        {
            this.id = id;
        }

		public ParkingSlot UsedSlot { get; set; }
		public CarMovementView.Phase TravelPhase { get; set; }
		public int QueueSlotIndex { get; set; }
    }
}
