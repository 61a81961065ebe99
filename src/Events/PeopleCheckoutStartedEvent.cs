using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al empezar a hacer el checkout de la compra
    public class PeopleCheckoutStartedEvent: IMessageBusEvent
    {
    }
}
