/*
 * Sets a CanvasScaler's width/height match once. After a main camera exists, known phone
 * resolutions match width and known tablet resolutions match height. Any other screen is classed
 * by camera aspect, below or at least 0.625. The setup runs as a coroutine from OnEnable and is
 * skipped on later enables once it has completed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.Utils
{
    public class iPadCanvasScaler : MonoBehaviour
    {
        public CanvasScaler canvasScaler;
        /// <summary>
        /// Aspect is width over height, so portrait 1080x1920 gives 0.5625 and counts as mobile,
        /// while 1536x2048 gives 0.75 and counts as tablet.
        /// </summary>
        private bool IsMobileAspectRatio => Camera.main.aspect < 0.625f;
        private bool IsiPhoneX => Screen.width == 1125 && Screen.height == 2436;
        private bool IsGalaxy9 => Screen.width == 1440 && Screen.height == 2960;
        private bool IsTabletAspectRatio => Camera.main.aspect >= 0.625f;
        private bool IsiPadPro12 => Screen.width == 2048 && Screen.height == 2732;
        private bool IsiPadPro11 => Screen.width == 1668 && Screen.height == 2388;
        private bool IsiPadAir2 => Screen.width == 1536 && Screen.height == 2048;
        public static float matchWidthOrHeight;

        private bool _isSetup;

        private void OnEnable()
        {
            if (!_isSetup)
            {
                StartCoroutine(WaitAndSetup());
            }
        }

        private IEnumerator WaitAndSetup()
        {
            // The aspect checks read Camera.main, so the coroutine waits one frame at a time until
            // a main camera exists.
            while (Camera.main == null)
            {
                yield return null;
            }

            // Exact resolutions are checked before the aspect ratio, so these devices get a fixed
            // choice whatever their camera aspect.
            if (IsiPhoneX || IsGalaxy9)
            {
                AdjustForMobile();
            }
            else if (IsiPadPro12 || IsiPadPro11 || IsiPadAir2)
            {
                AdjustForTablet();
            }
            else if (IsMobileAspectRatio)
            {
                AdjustForMobile();
            }
            else if (IsTabletAspectRatio)
            {
                AdjustForTablet();
            }

            _isSetup = true;
        }

        private void AdjustForMobile()
        {
            // A value of 0 scales the canvas by width; the tablet value of 1 scales it by height.
            canvasScaler.matchWidthOrHeight = 0;
        }

        private void AdjustForTablet()
        {
            canvasScaler.matchWidthOrHeight = 1;
        }
    }
}
