using System;
using UnityEngine;
using zaltanix.video;
using zaltanix.video.events;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.Utils.Animations.StateMachineBehaviours;
using Zaltanix.IdleMarket.VIP;
using Zaltanix.Messaging;

namespace IdleMarket.Example
{
    /// <summary>
    /// The video rewards: the header's power-up video, the three booster buttons opening their
    /// video popups, and the helicopter's fly-in state reporting its end.
    /// </summary>
    public partial class GameHost
    {
        private const string PowerUpPlacement = "POWERUP";

        partial void WireRewardButtons()
        {
            // The editor puts a FinishReporter on the helicopter's animator states.
            Resources.Load<VIPHelicopter>("Pool/VIPHelicopter").GetComponentInChildren<Animator>(true)
                .stateBehaviours.Add(ScriptableObject.CreateInstance<FinishReporter>());

            PopupsSystem popups = Container.Resolve<UISystem>().Popups;
            AddButton("video:powerup", WatchPowerUpVideo);
            AddButton("booster:Bus", () => popups.ShowWatchVideoForBusBoosterPopup());
            AddButton("booster:Shops", () => popups.ShowWatchVideoForShopsBoosterPopup());
            AddButton("booster:Checkouts", () => popups.ShowWatchVideoForCheckoutsBoosterPopup());
        }

        /// <summary>Plays a video; its reward extends the power-up.</summary>
        private void WatchPowerUpVideo()
        {
            var videos = Container.Resolve<VideoAdSystem>();
            if (!videos.IsVideoAvailable())
            {
                return;
            }
            var bus = Container.Resolve<IMessageBus>();
            Action<RewardedVideo> onRewarded = null;
            onRewarded = video =>
            {
                if (video.placement == PowerUpPlacement)
                {
                    bus.UnSubscribe(onRewarded);
                    Gameplay.AddVideoPowerUp();
                }
            };
            bus.Subscribe(onRewarded);
            videos.ShowVideo(PowerUpPlacement);
        }
    }
}
