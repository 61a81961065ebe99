using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al actualizar el nivel de marketing del parking
    //no se lanza en cada upgrade sino al llegar al tope del nivel
    public class ParkingMarketingUpgradedEvent: IMessageBusEvent
    {
        //nuevo nivel del parking
        public readonly int Level;

        /// <summary>
        /// Raised only on reaching the level cap, not on every upgrade.
        /// </summary>
        public ParkingMarketingUpgradedEvent(int level)
        {
            Level = level;
        }
    }
}
