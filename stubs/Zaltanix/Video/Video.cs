// Stand-in for zaltanix.video: rewarded video ads; a video is always available, plays at once and rewards.
using zaltanix.video.events;
using Zaltanix.Messaging;

namespace zaltanix.video
{
    /// <summary>
    /// Plays rewarded videos, telling the message bus each step of a video's life.
    /// </summary>
    public class VideoAdSystem
    {
        private readonly IMessageBus _messageBus;

        public VideoAdSystem(IMessageBus messageBus)
        {
            _messageBus = messageBus;
        }

        public bool IsVideoAvailable()
        {
            return true;
        }

        /// <summary>
        /// Plays a video to its end at once: sends OpenedVideo, StartedVideo, RewardedVideo,
        /// EndedVideo and ClosedVideo.
        /// </summary>
        public void ShowVideo(string placement)
        {
            _messageBus.Notify(new OpenedVideo { placement = placement });
            _messageBus.Notify(new StartedVideo { placement = placement });
            _messageBus.Notify(new RewardedVideo { placement = placement });
            _messageBus.Notify(new EndedVideo { placement = placement });
            _messageBus.Notify(new ClosedVideo { placement = placement });
        }
    }
}

namespace zaltanix.video.events
{
    public abstract class VideoEvent : IMessageBusEvent
    {
        public string placement;
    }

    public class OpenedVideo : VideoEvent { }

    public class StartedVideo : VideoEvent { }

    public class EndedVideo : VideoEvent { }

    public class FailedVideo : VideoEvent { }

    public class RewardedVideo : VideoEvent { }

    public class ClosedVideo : VideoEvent { }
}
