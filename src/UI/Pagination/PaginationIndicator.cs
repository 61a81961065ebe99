using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Pagination
{
    /// <summary>
    /// Row of dots, one child Image per page; the active dot is opaque, the others dimmed.
    /// </summary>
    public class PaginationIndicator : MonoBehaviour
    {
        [SerializeField][Range(0f, 1f)] private float _inactiveAlpha = 0.4f;

        private Image[] _nodes = new Image[0];

        /// <summary>
        /// -1 while no dot is active.
        /// </summary>
        public int CurrentNode { get; private set; } = -1;

        /// <summary>
        /// Child order is page order. Every dot starts dimmed.
        /// </summary>
        public void Initialize()
        {
            _nodes = GetComponentsInChildren<Image>(true);
            foreach (var node in _nodes)
            {
                node.DOFade(_inactiveAlpha, 0f);
            }
            CurrentNode = -1;
        }

        /// <summary>
        /// No range check: index must be a valid dot.
        /// </summary>
        public void ActivateNode(int index, float duration)
        {
            _nodes[index].DOFade(1f, duration);
            CurrentNode = index;
        }

        public void DeactivateCurrentNode(float duration)
        {
            if (CurrentNode < 0)
            {
                return;
            }
            _nodes[CurrentNode].DOFade(_inactiveAlpha, duration);
            CurrentNode = -1;
        }
    }
}
