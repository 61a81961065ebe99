using Zaltanix.IdleMarket.Generators;
using Zaltanix.Messaging;

namespace Zaltanix.IdleMarket.Events
{
    public class ShopProductChangedEvent: IMessageBusEvent
    {
        //referencia al generador de tipo shopkeeper
        public readonly GeneratorModel generator;

        //indice del producto en el generador de su lista de productos
        public readonly int productIndex;

        /// <summary>
        /// productIndex indexes the generator's own product list.
        /// </summary>
        public ShopProductChangedEvent(GeneratorModel generator, int productIndex) {
            this.generator = generator;
            this.productIndex = productIndex;
        }
    }
}
