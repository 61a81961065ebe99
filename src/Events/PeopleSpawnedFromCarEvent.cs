/*
 * Message-bus event pairing a spawned person with the car it came from. Unlike the
 * constructor-only events, either reference can be replaced after construction.
 */
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.People;
using UnityEngine;
using Zaltanix.Messaging;
using Zaltanix.IdleMarket.Parking;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al generar una persona desde el coche que llega a Parking
    public class PeopleSpawnedFromCarEvent: IMessageBusEvent
    {
        public PeopleController People { get; private set; }
        public CarController Car { get; private set; }

        /// <summary>
        /// Replaces only the person; the car reference keeps its current value.
        /// </summary>
        public void SetPeople(PeopleController people)
        {
            People = people;
        }
        public void SetCar(CarController car)
        {
            Car = car;
        }

        public PeopleSpawnedFromCarEvent(PeopleController people, CarController car)
        {
            People = people;
            Car = car;
        }
    }
}
