using System;
using Zaltanix.Messaging;
using zaltanix.video;
using zaltanix.video.events;
using Zenject;

namespace Zaltanix.IdleMarket
{
    /// <summary>
    /// Plays a video ad and runs the reward when the ad reports it. Each user has its own player,
    /// which waits for one video at a time.
    /// </summary>
    public class RewardedVideoPlayer
    {
        [Inject] private VideoAdSystem _videoAdSystem;
        [Inject] private IMessageBus _messageBus;

        private Action _onRewarded;

        public bool IsVideoAvailable => _videoAdSystem.IsVideoAvailable();

        /// <summary>
        /// Does nothing while a video is already awaited.
        /// </summary>
        public void Play(string placement, Action onRewarded)
        {
            if (_onRewarded != null)
            {
                return;
            }
            _onRewarded = onRewarded;
            _messageBus.Subscribe<RewardedVideo>(OnVideoRewarded);
            _videoAdSystem.ShowVideo(placement);
        }

        /// <summary>
        /// Stops waiting: a reward reported later is not given.
        /// </summary>
        public void Stop()
        {
            if (_onRewarded != null)
            {
                _messageBus.UnSubscribe<RewardedVideo>(OnVideoRewarded);
                _onRewarded = null;
            }
        }

        private void OnVideoRewarded(IMessageBusEvent eventData)
        {
            Action onRewarded = _onRewarded;
            Stop();
            onRewarded();
        }
    }
}
