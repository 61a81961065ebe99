using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al comprar cualquier mejora de la campana de marketing
    public class CampaignPurchasedEvent: IMessageBusEvent
    {
    }
}
