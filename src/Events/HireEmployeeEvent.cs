using UnityEngine;
using Zaltanix.Messaging;
using Zaltanix.IdleMarket.Generators;

namespace Zaltanix.IdleMarket.Events
{
    //lanzado al hacer click en el boton de contratar empleados al shop
    public class HireEmployeeEvent : IMessageBusEvent
    {
        /// <summary>
        /// Typed as the base class while the constructor takes the derived GeneratorController.
        /// </summary>
        public GeneratorControllerBase Generator { get; private set; }

        public HireEmployeeEvent(GeneratorController generator) {
            Generator = generator;
        }
    }
}
