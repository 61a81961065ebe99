using Zaltanix.IdleMarket.UI;
using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al abrirse alguno de los menus secundarios del market. No se lanza al cerrarse
    public class MenuOpentEvent : IMessageBusEvent
    {
        //menu que se ha abierto
        public MarketMenu Menu { get; private set; }

        /// <summary>
        /// Raised only when a secondary menu opens; MenuClosedEvent covers closing.
        /// </summary>
        public MenuOpentEvent(MarketMenu menu) {
            Menu = menu;
        }
    }
}
