using Zaltanix.IdleMarket.Generators;
using UnityEngine;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al hacer click en una mejora del shop
    public class ProductUpgradedEvent: IMessageBusEvent
    {
        //generador a mejorar
        public GeneratorControllerBase Generator { get; private set; }

        //nivel del generador
        public int Level { get; private set; }

        /// <summary>
        /// Level is the generator level carried with the upgrade click.
        /// </summary>
        public ProductUpgradedEvent(GeneratorControllerBase generator, int level) {
            Generator = generator;
            Level = level;
        }
    }
}
