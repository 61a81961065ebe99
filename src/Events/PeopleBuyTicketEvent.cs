using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al comprar en el shop
    public class PeopleBuyTicketEvent: IMessageBusEvent
    {
    }
}
