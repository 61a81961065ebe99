/*
 * Message-bus event with no data; listeners learn only that it fired.
 */
using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    public class RadioTabSelectedEvent : IMessageBusEvent
    {
    }
}
