using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al finizar el tutorial del evolution
    public class EvolutionTutorialFinishedEvent : IMessageBusEvent
    {
    }
}
