using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al comenzar la partida
    public class GameStartedEvent : IMessageBusEvent
    {
    }
}
