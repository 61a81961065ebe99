using TMPro;
using UnityEngine;
using Zaltanix.IdleMarket.Utils;
using Zaltanix.IdleMarket.VIP;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Offers the reward of the VIP visitor that was tapped. A watched video claims it; declining
    /// sends the visitor away.
    /// </summary>
    public class WatchVIPVideoPopup : WatchVideoPopup
    {
        [SerializeField] private TextMeshProUGUI _rewardLabel;

        [Inject] private VIPSystem _vipSystem;

        protected override string Placement => "VIP";

        public void RewardGems(int amount)
        {
            _rewardLabel.text = amount.ToString("N0");
        }

        /// <summary>
        /// Shows the money the multiplier pays at the current production.
        /// </summary>
        public void RewardMoney(float multiplier)
        {
            _rewardLabel.text = _vipSystem.CalculateMoneyReward(multiplier).ToShortUnitWithUnits();
        }

        /// <summary>
        /// While the helicopter is in, the VIP zone is taken and the helicopter is the visitor;
        /// otherwise it is the newest VIP car.
        /// </summary>
        protected override void Reward()
        {
            if (!_vipSystem.IsVIPZoneAvailable)
            {
                _vipSystem.ClaimHelicopterReward();
            }
            else
            {
                _vipSystem.ClaimCarReward(_vipSystem.NewestVIPCarId);
            }
        }

        protected override void Decline()
        {
            if (!_vipSystem.IsVIPZoneAvailable)
            {
                _vipSystem.MakeHelicopterLeave();
            }
            else
            {
                _vipSystem.LeaveParking(_vipSystem.NewestVIPCarId);
            }
        }
    }
}
