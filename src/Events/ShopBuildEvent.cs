using Zaltanix.IdleMarket.Generators;
using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al construir el shop, no al mejorarlo
    public class ShopBuildEvent: IMessageBusEvent
    {
        //referencia al generador posicionado
        public readonly GeneratorController Generator;

        /// <summary>
        /// Raised only when a shop is built, not when it is upgraded.
        /// </summary>
        public ShopBuildEvent(GeneratorController generator) {
            Generator = generator;
        }
    }
}
