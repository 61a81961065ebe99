using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Pool
{
    /// <summary>
    /// Hands out instances of prefabs by name and takes them back for reuse. Prefabs are loaded
    /// from Resources under the pool's folder; new instances are created and injected through the
    /// container, under this object.
    /// </summary>
    public class GameObjectPool : MonoBehaviour
    {
        [Inject]
        private DiContainer _container;

        [SerializeField]
        private string _resourcesFolder = "Pool/";

        private readonly Dictionary<string, GameObject> _prefabs = new Dictionary<string, GameObject>();
        private readonly Dictionary<string, List<GameObject>> _free = new Dictionary<string, List<GameObject>>();
        private readonly Dictionary<GameObject, string> _prefabNameOf = new Dictionary<GameObject, string>();

        /// <summary>
        /// Forgets pooled instances destroyed since the last call (a scene reload) so they are never
        /// handed out again; live pooled instances are kept for reuse.
        /// </summary>
        public void Init()
        {
            foreach (var free in _free.Values)
            {
                free.RemoveAll(instance => instance == null);
            }
        }

        /// <summary>
        /// Returns an active instance of the prefab, reusing a returned one when there is one.
        /// Returns null (and logs) when no prefab has that name.
        /// </summary>
        public GameObject getObject(string prefabName)
        {
            if (_free.TryGetValue(prefabName, out var free) && free.Count > 0)
            {
                GameObject pooled = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
                pooled.SetActive(true);
                return pooled;
            }

            if (!_prefabs.TryGetValue(prefabName, out var prefab) || prefab == null)
            {
                prefab = Resources.Load<GameObject>(_resourcesFolder + prefabName);
                if (prefab == null)
                {
                    Debug.LogError("#Pool# No prefab named " + prefabName + " in Resources/" + _resourcesFolder);
                    return null;
                }

                _prefabs[prefabName] = prefab;
            }

            GameObject instance = _container.InstantiatePrefab(prefab, transform);
            _prefabNameOf[instance] = prefabName;
            return instance;
        }

        public T Provide<T>(string prefabName) where T : Component
        {
            GameObject instance = getObject(prefabName);
            return instance == null ? null : instance.GetComponent<T>();
        }

        /// <summary>
        /// Deactivates the instance and keeps it for the next getObject of its prefab. Objects the
        /// pool did not create are destroyed.
        /// </summary>
        public void unloadObject(GameObject instance)
        {
            if (!_prefabNameOf.TryGetValue(instance, out var prefabName))
            {
                Destroy(instance);
                return;
            }

            instance.SetActive(false);
            instance.transform.SetParent(transform);

            if (!_free.TryGetValue(prefabName, out var free))
            {
                free = new List<GameObject>();
                _free.Add(prefabName, free);
            }

            free.Add(instance);
        }

        /// <summary>
        /// Destroys every instance waiting in the pool to free memory; instances in use stay.
        /// </summary>
        public void Purge()
        {
            foreach (var free in _free.Values)
            {
                foreach (var instance in free)
                {
                    _prefabNameOf.Remove(instance);
                    Destroy(instance);
                }

                free.Clear();
            }
        }
    }
}
