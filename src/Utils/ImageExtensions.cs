using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.Utils
{
    /// <summary>
    /// Loads and releases an Image's sprite from Resources by folder and name.
    /// </summary>
    public static class ImageExtensions
    {
        public static void LoadSpriteFromResources(this Image image, string folder, string name)
        {
            image.sprite = Resources.Load<Sprite>(folder + name);
        }

        public static void UnloadSpriteFromResources(this Image image)
        {
            if (image.sprite != null)
            {
                Resources.UnloadAsset(image.sprite);
                image.sprite = null;
            }
        }
    }
}
