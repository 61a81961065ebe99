using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.UI;
using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al cobrar el dinero de la van en el parking
    public class MoneyVanClaimedEvent: IMessageBusEvent
    {
        //referencia a la van que cobra el dinero
        public MoneyVanView VanView { get; private set; }

        /// <summary>
        /// Holds the van view that was claimed so listeners can reach its visuals.
        /// </summary>
        public MoneyVanClaimedEvent(MoneyVanView moneyVanView) {
            VanView = moneyVanView;
        }
    }
}
