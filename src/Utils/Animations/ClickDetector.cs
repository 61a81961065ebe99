using UnityEngine;
using UnityEngine.Events;

namespace Zaltanix.IdleMarket.Utils.Animations
{
    /// <summary>
    /// Raises OnClicked when its object is tapped (pressed and released on it).
    /// </summary>
    public class ClickDetector : MonoBehaviour
    {
        public UnityEvent OnClicked = new UnityEvent();

        private void OnMouseUpAsButton()
        {
            OnClicked.Invoke();
        }
    }
}
