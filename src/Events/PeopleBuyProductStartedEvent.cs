using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al empezar a comprar en el shop
    public class PeopleBuyProductStartedEvent:IMessageBusEvent
    {
    }
}
