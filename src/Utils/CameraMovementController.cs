using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    /// <summary>
    /// Player panning of the world camera. The bounds come from the loaded decoration scene
    /// (objects named cameraBound1 and cameraBound2) and are null when it has none; tutorials and
    /// cutscenes switch the controller off while they drive the camera.
    /// </summary>
    public class CameraMovementController : MonoBehaviour
    {
        public Transform priorityBound1;
        public Transform priorityBound2;

        public void OnDisableFromTutorial()
        {
            enabled = false;
        }

        public void OnEnableFromTutorial()
        {
            enabled = true;
        }
    }
}
