using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    /// <summary>
    /// Player zoom of the world camera; tutorials and cutscenes switch it off while they drive the
    /// camera.
    /// </summary>
    public class CameraZoomController : MonoBehaviour
    {
        public void DisableZoomFromTutorial()
        {
            enabled = false;
        }

        public void EnableZoomFromTutorial()
        {
            enabled = true;
        }
    }
}
