using UnityEngine;

namespace Zaltanix.IdleMarket.Market
{
    /// <summary>
    /// The bubble over the manager's office telling that a new shop can be built.
    /// </summary>
    public class ManagerNotification : MonoBehaviour
    {
        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
