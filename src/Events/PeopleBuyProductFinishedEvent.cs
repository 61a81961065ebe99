using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al terminar de comprar en el shop
    public class PeopleBuyProductFinishedEvent: IMessageBusEvent
    {
    }
}
