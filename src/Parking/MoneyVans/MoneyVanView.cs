using System;
using UnityEngine;

namespace Zaltanix.IdleMarket.Parking.MoneyVans
{
    /// <summary>
    /// A van place in the parking. The van shows up carrying money and is claimed by tapping it.
    /// </summary>
    public class MoneyVanView : MonoBehaviour
    {
        [SerializeField] private GameObject _van;

        private Action<MoneyVanView> _onClaimed;

        public double Money { get; private set; }

        public bool IsWaiting { get; private set; }

        public void Initialize(Action<MoneyVanView> onClaimed)
        {
            _onClaimed = onClaimed;
            Hide();
        }

        public void Show(double money)
        {
            Money = money;
            IsWaiting = true;
            _van.SetActive(true);
        }

        public void Hide()
        {
            Money = 0;
            IsWaiting = false;
            _van.SetActive(false);
        }

        private void OnMouseUpAsButton()
        {
            if (IsWaiting)
            {
                _onClaimed?.Invoke(this);
            }
        }
    }
}
