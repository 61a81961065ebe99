using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al terminar de hacer el checkout de la compra
    public class PeopleCheckoutFinishedEvent: IMessageBusEvent
    {
    }
}
