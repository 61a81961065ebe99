using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Offers a reward for watching a video ad. The watch button plays the video; when the ad
    /// reports the reward, the popup closes and Reward runs. Closing without a reward runs
    /// Decline.
    /// </summary>
    public abstract class WatchVideoPopup : MarketPopup
    {
        [SerializeField] private Button _watchButton;

        [Inject] private RewardedVideoPlayer _videoPlayer;

        private bool _isRewarded;

        /// <summary>
        /// Ad placement name passed to the video system.
        /// </summary>
        protected abstract string Placement { get; }

        public override void Initialize()
        {
            base.Initialize();
            _isRewarded = false;
            _watchButton.onClick.RemoveListener(OnWatchButtonClicked);
            _watchButton.onClick.AddListener(OnWatchButtonClicked);
        }

        public override void Dispose()
        {
            base.Dispose();
            _videoPlayer.Stop();
            if (!_isRewarded)
            {
                Decline();
            }
        }

        protected abstract void Reward();

        protected virtual void Decline()
        {
        }

        private void OnWatchButtonClicked()
        {
            _videoPlayer.Play(Placement, OnVideoRewarded);
        }

        private void OnVideoRewarded()
        {
            _isRewarded = true;
            Close();
            Reward();
        }
    }
}
