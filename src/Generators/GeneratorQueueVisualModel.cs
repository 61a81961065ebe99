using UnityEngine;

namespace Zaltanix.IdleMarket.Generators
{
    /// <summary>
    /// One queue layout inside a zone's level prefab; GeneratorViewBase shows the model's current
    /// one.
    /// </summary>
    public class GeneratorQueueVisualModel : MonoBehaviour
    {
        /// <summary>
        /// Where clients step out of a ride with this layout; may be unset.
        /// </summary>
        [SerializeField]
        public Transform leaveCabinPosition;
    }
}
