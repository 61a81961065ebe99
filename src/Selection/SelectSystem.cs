using UnityEngine;

namespace Zaltanix.IdleMarket.Selection
{
    /// <summary>
    /// Collects taps on SelectControllers and hands the accepted one its selection on the next
    /// gameplay tick, so nothing is selected while the game is paused. Open dialogs filter every
    /// selection out.
    /// </summary>
    public class SelectSystem
    {
        public Camera gameCamera;

        private SelectController.eType _filter;
        private SelectController _pending;

        public void Initialize()
        {
            _filter = SelectController.eType.NONE;
            _pending = null;
        }

        /// <summary>
        /// NONE accepts every kind, INVALID none, any other kind only itself.
        /// </summary>
        public void Filter(SelectController.eType type)
        {
            _filter = type;

            if (_pending != null && !Accepts(_pending))
            {
                _pending = null;
            }
        }

        public void Select(SelectController controller)
        {
            if (Accepts(controller))
            {
                _pending = controller;
            }
        }

        public void Tick(float deltaTime)
        {
            if (_pending == null)
            {
                return;
            }

            var selected = _pending;
            _pending = null;
            selected.OnSelected.Invoke();
        }

        private bool Accepts(SelectController controller)
        {
            return _filter == SelectController.eType.NONE
                   || (_filter != SelectController.eType.INVALID && controller.Type == _filter);
        }
    }
}
