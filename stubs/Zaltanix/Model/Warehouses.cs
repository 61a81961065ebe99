// Stand-in for Zaltanix.Core.Game.Base.Warehouses: registries of game objects by id.
using System.Collections;
using System.Collections.Generic;

namespace Zaltanix.Core.Game.Base.Warehouses
{
    /// <summary>
    /// Objects registered by id; enumerating gives every registered object.
    /// </summary>
    public interface IWarehouse<T> : IEnumerable<T>
    {
        /// <summary>
        /// Null when nothing is registered with the id.
        /// </summary>
        T Find(string id);

        void Register(string id, T item);

        void Unregister(string id);
    }

    public class Warehouse<T> : IWarehouse<T> where T : class
    {
        private readonly Dictionary<string, T> _items = new Dictionary<string, T>();

        public T Find(string id)
        {
            return _items.TryGetValue(id, out var item) ? item : null;
        }

        public void Register(string id, T item)
        {
            _items[id] = item;
        }

        public void Unregister(string id)
        {
            _items.Remove(id);
        }

        public IEnumerator<T> GetEnumerator() => _items.Values.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
