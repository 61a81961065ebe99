/*
 * Switches the serialized box collider on or off through two public parameterless methods, which
 * fit Unity animation events.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.VIP
{
    public class VIPHelicopterAnimationEvents : MonoBehaviour
    {
        [SerializeField]
        private BoxCollider collider;

        public void EnableCollider()
        {
            collider.enabled = true;
        }

        public void DisableCollider()
        {
            collider.enabled = false;
        }
    }
}
