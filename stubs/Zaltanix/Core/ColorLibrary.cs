// Stand-in for Zaltanix.Core.Game.Utils (the maker's utilities): colours looked up by key.
using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
    public interface IColorLibrary
    {
        Color GetAssociatedColor(string key);
    }

    /// <summary>
    /// Holds no colour table: every key gives white.
    /// </summary>
    public class ColorLibrary : IColorLibrary
    {
        public Color GetAssociatedColor(string key)
        {
            return Color.white;
        }
    }
}
