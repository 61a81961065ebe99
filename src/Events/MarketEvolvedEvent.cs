using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al evolucionar el market con el valor de la evolucion
    public class MarketEvolvedEvent : IMessageBusEvent
    {
        public readonly int evolution;

        /// <summary>
        /// The evolution value reached by the market.
        /// </summary>
        public MarketEvolvedEvent(int evolution) {
            this.evolution = evolution;
        }
    }
}
