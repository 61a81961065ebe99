using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al sumar dinero al total de la partida, independientemente del valor
    public class MoneyAddedEvent: IMessageBusEvent
    {
        //diferencia de dinero añadido
        public readonly double DeltaAmount;

        //total de dinero en monedero del jugador
        public readonly double TotalAmount;

        /// <summary>
        /// Delta is the amount just added; total is the wallet balance after adding it.
        /// </summary>
        public MoneyAddedEvent(double deltaAmount, double totalAmount) {
            DeltaAmount = deltaAmount;
            TotalAmount = totalAmount;
        }
    }
}
