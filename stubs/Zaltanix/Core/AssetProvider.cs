// Stand-in for Zaltanix.Core.Game.AssetsProviders (the maker's asset loading): assets by name from Resources.
using UnityEngine;

namespace Zaltanix.Core.Game.AssetsProviders
{
    public interface IAssetProvider
    {
        T ProvideResourceByName<T>(string name) where T : Object;
    }

    /// <summary>
    /// Loads assets with Resources.Load under the given name; null when none is registered.
    /// </summary>
    public class ResourcesAssetProvider : IAssetProvider
    {
        public T ProvideResourceByName<T>(string name) where T : Object
        {
            return Resources.Load<T>(name);
        }
    }
}
