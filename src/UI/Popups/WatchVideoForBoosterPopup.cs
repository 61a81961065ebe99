using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Model;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Offers a booster for watching a video; one instance serves every booster type. The booster
    /// lasts as long as a video power-up.
    /// </summary>
    public class WatchVideoForBoosterPopup : WatchVideoPopup
    {
        [Inject] private BoostersSystem _boostersSystem;

        private BoosterType _boosterType;

        protected override string Placement => "BOOSTER";

        public void SetBoosterType(BoosterType boosterType)
        {
            _boosterType = boosterType;
        }

        protected override void Reward()
        {
            _boostersSystem.StartBoost(_boosterType, MarketConfigurationStaticModel.videoPowerUpDuration);
        }
    }
}
