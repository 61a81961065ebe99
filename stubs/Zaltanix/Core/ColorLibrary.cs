// Stand-in for Zaltanix.Core.Game.Utils (the maker's utilities): colours looked up by key.
using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
    public interface IColorLibrary
    {
        Color GetAssociatedColor(string key);
    }

    /// <summary>
    /// Colours by key; an unknown key gives white.
    /// </summary>
    public class ColorLibrary : IColorLibrary
    {
        public readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Color GetAssociatedColor(string key)
        {
            return colors.TryGetValue(key, out var color) ? color : Color.white;
        }
    }
}
