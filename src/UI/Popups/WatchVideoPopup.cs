using UnityEngine;
using UnityEngine.UI;
using zaltanix.video;
using zaltanix.video.events;
using Zaltanix.Messaging;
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

        [Inject] private VideoAdSystem _videoAdSystem;
        [Inject] private IMessageBus _messageBus;

        private bool _isWaitingForVideo;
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
            StopWaitingForVideo();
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
            if (_isWaitingForVideo)
            {
                return;
            }
            _isWaitingForVideo = true;
            _messageBus.Subscribe<RewardedVideo>(OnVideoRewarded);
            _videoAdSystem.ShowVideo(Placement);
        }

        private void OnVideoRewarded(IMessageBusEvent eventData)
        {
            StopWaitingForVideo();
            _isRewarded = true;
            Close();
            Reward();
        }

        private void StopWaitingForVideo()
        {
            if (_isWaitingForVideo)
            {
                _messageBus.UnSubscribe<RewardedVideo>(OnVideoRewarded);
                _isWaitingForVideo = false;
            }
        }
    }
}
