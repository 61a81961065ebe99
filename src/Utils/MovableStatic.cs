using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    /// <summary>
    /// Container whose children are combined for static batching while they stand still. It must
    /// be made movable before its children are moved, and static again afterwards.
    /// </summary>
    public class MovableStatic : MonoBehaviour
    {
        private bool _isStatic;

        public void MakeStatic()
        {
            if (_isStatic)
            {
                return;
            }

            StaticBatchingUtility.Combine(gameObject);
            _isStatic = true;
        }

        public void MakeMovable()
        {
            _isStatic = false;
        }
    }
}
