using Zaltanix.IdleMarket.UI;
using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al cerrarse alguno de los menus secundarios del market. No se lanza al abrirse
    public class MenuClosedEvent: IMessageBusEvent
    {
        //menu que se ha cerrado
        public MarketMenu Menu { get; private set; }

        /// <summary>
        /// Raised only when a secondary menu closes; MenuOpentEvent covers opening.
        /// </summary>
        public MenuClosedEvent(MarketMenu menu) {
            Menu = menu;
        }
    }
}
