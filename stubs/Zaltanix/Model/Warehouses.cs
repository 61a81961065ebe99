// Stand-in for Zaltanix.Core.Game.Base.Warehouses: registries of game objects by id.
using System.Collections;
using System.Collections.Generic;

namespace Zaltanix.Core.Game.Base.Warehouses
{
    /// <summary>
    /// Objects registered by id, enumerated in registration order.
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
        private readonly List<string> _order = new List<string>();

        public T Find(string id)
        {
            return id != null && _items.TryGetValue(id, out var item) ? item : null;
        }

        public void Register(string id, T item)
        {
            if (!_items.ContainsKey(id))
                _order.Add(id);
            _items[id] = item;
        }

        public void Unregister(string id)
        {
            if (_items.Remove(id))
                _order.Remove(id);
        }

        public IEnumerator<T> GetEnumerator()
        {
            foreach (var id in _order.ToArray())
                yield return _items[id];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
