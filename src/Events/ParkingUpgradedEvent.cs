using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al actualizar el parking
    public class ParkingUpgradedEvent: IMessageBusEvent
    {
    }
}
