/*
 * Message-bus event carrying both the person who started paying and the checkout where it happens,
 * so a listener gets the pair in one notification.
 */
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.People;
using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al iniciar el pago en la caja registradora
    public class PeoplePayInCheckoutEvent: IMessageBusEvent
    {
        public PeopleController People { get; private set; }
        public CheckoutController Checkout { get; private set; }

        /// <summary>
        /// Both references are stored as given, with no null check.
        /// </summary>
        public PeoplePayInCheckoutEvent(PeopleController peopleController, CheckoutController checkout)
        {
            this.People = peopleController;
            this.Checkout = checkout;
        }
        
    }
}
