/*
 * Shows exactly one of two objects after each SetState: _active when true, _inactive when false.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class TickWidget : MonoBehaviour
    {
        [SerializeField] private GameObject _active;
        [SerializeField] private GameObject _inactive;

        public void SetState(bool activated)
        {
            _active.SetActive(activated);
            _inactive.SetActive(!activated);
        }
    }
}
