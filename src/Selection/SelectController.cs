using UnityEngine;
using UnityEngine.Events;
using Zenject;

namespace Zaltanix.IdleMarket.Selection
{
    /// <summary>
    /// Makes a world object selectable by tapping it; the SelectSystem decides whether the tap
    /// counts and then raises OnSelected.
    /// </summary>
    public class SelectController : MonoBehaviour
    {
        /// <summary>
        /// Kind of selectable object. As a filter, NONE lets every kind through and INVALID none.
        /// </summary>
        public enum eType
        {
            NONE,
            INVALID
        }

        [SerializeField] private eType _type;

        [Inject] private SelectSystem _selectSystem;

        public UnityEvent OnSelected = new UnityEvent();

        public eType Type => _type;

        private void OnMouseUpAsButton()
        {
            _selectSystem.Select(this);
        }
    }
}
