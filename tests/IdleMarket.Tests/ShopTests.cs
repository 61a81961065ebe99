/*
 * Tests shop purchases through the local server, popup handling, a sale button's timer and the
 * reminders scheduled on quitting. Purchases depend on GameServer.InAppPaid, which decides whether
 * the server answers paid or unpaid. Static values a test changes, InAppPaid and the server time
 * offset, are reset in finally blocks.
 */
using System.Linq;
using IdleMarket.Example;
using UnityEngine;
using Xunit;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.controllers;
using zaltanix.localpushnotification;
using Zaltanix.Core.Game.Base.Model.Sales;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Popups;
using Zaltanix.IdleMarket.UI.Sales;

namespace IdleMarket.Tests
{
    public class ShopTests : GameTest
    {
        public ShopTests()
        {
            GameServer.Default = null;
        }

        private int Gems => Host.Container.ResolveId<UserModel>("localplayer").resources["gems"].Value;

        private PopupsSystem Popups => Host.Container.Resolve<UISystem>().Popups;

        private T Visible<T>() where T : MarketPopup
        {
            // GetComponentsInChildren with true also searches inactive popups; FirstOrDefault
            // gives null when none of the type is visible.
            return Popups.GetComponentsInChildren<T>(true).FirstOrDefault(p => p.IsVisible);
        }

        [Theory]
        [InlineData("menu:shop", "shop:gems_small")]
        [InlineData("menu:generalmanager", "generalmanager:buy")]
        public void PurchaseIsAnsweredUnpaidShowsTheErrorAndGrantsNothing(string menu, string buy)
        {
            Host.Start();
            int waitingClosed = 0;
            // Counts closes of the waiting popup, which must close exactly once when the answer
            // arrives.
            Popups.GetComponentInChildren<WaitingServerResponsePopup>(true).OnCloseButtonClicked.AddListener(() => waitingClosed++);
            Assert.True(Host.Press(menu));
            Assert.True(Host.Press(buy));

            Host.Advance(1f);
            Assert.Equal(1, waitingClosed);
            Assert.Equal("ERROR_TITLE", Visible<LabelPopup>().TitleKey);
            // Nothing is granted: no gems and no general manager.
            Assert.Equal(0, Gems);
            Assert.False(Host.Market.HasGeneralManager);
        }

        [Fact]
        public void PaidGemPackCreditsItsGemsWithoutError()
        {
            // Makes the server answer purchases as paid; the finally block clears it even if a
            // step fails.
            GameServer.InAppPaid = true;
            try
            {
                Host.Start();
                Host.Press("menu:shop");
                Assert.True(Host.Press("shop:gems_big"));
                Host.Advance(1f);
            }
            finally
            {
                GameServer.InAppPaid = false;
            }

            // The gem balance equals the pack's amount, as the player starts with none here.
            Assert.Equal(Host.Container.Resolve<MarketGameStaticModel>().GetInApp("gems_big").amount, Gems);
            Assert.False(Popups.HasPopupVisible);
        }

        [Fact]
        public void SecondPopupIsRefusedWhileOneIsOpenAndTheCloseButtonFreesTheScreen()
        {
            Host.Start();
            bool closed = false;
            Popups.ShowLabelPopup("A", "B", () => closed = true);
            // Requested while the label popup is open, the FAQ popup is refused.
            Popups.ShowFAQPopup();
            Host.Advance(0.5f);
            // Reads PopupsSystem's private _background field by reflection to check the layer
            // behind popups.
            var background = (CanvasGroup)typeof(PopupsSystem).GetField("_background", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(Popups);
            Assert.Null(Visible<FAQPopup>());
            Assert.Equal("A", Visible<LabelPopup>().TitleKey);
            // The background is active, shown and blocking raycasts while a popup is up.
            Assert.True(background.gameObject.activeSelf && background.alpha > 0f && background.blocksRaycasts);

            Assert.True(Host.Press("closeButton"));
            Host.Advance(0.5f);
            // The callback given to ShowLabelPopup ran on close.
            Assert.True(closed);
            Assert.False(Popups.HasPopupVisible);
            Assert.False(background.gameObject.activeSelf);
            Popups.ShowFAQPopup();
            Assert.NotNull(Visible<FAQPopup>());

            // Shown again while its close still plays, the popup stays up.
            Host.Advance(0.5f);
            Assert.True(Host.Press("closeButton"));
            Popups.ShowFAQPopup();
            Host.Advance(0.5f);
            Assert.True(Visible<FAQPopup>().gameObject.activeSelf);
        }

        [Fact]
        public void SaleButtonHidesAtItsEndTime()
        {
            Host.Start();
            var button = new GameObject("sale").AddComponent<SaleButton>();
            // SceneBuilder fills the button's parts outside a scene; injection then gives it its
            // services.
            new SceneBuilder(false).Fill(button);
            Host.Container.InjectGameObject(button.gameObject);
            double offset = ServerTimeController.OffsetSeconds;
            try
            {
                // The sale ends 60 seconds from now: at +58 the button still shows, and at +60 it
                // is hidden.
                button.SetSale(new SaleDynamicModel { end_time = ServerTimeController.Timestamp + 60 }, new SaleInfoStaticModel());
                ServerTimeController.OffsetSeconds += 58;
                button.RefreshTimer();
                Assert.True(button.gameObject.activeSelf);
                ServerTimeController.OffsetSeconds += 2;
                button.RefreshTimer();
                Assert.False(button.gameObject.activeSelf);
            }
            finally
            {
                // Restores the offset read before, as it is static and shared.
                ServerTimeController.OffsetSeconds = offset;
            }
        }

        /// <summary>
        /// Seconds left from now for the video power-up, marketing and video bonus, negative
        /// meaning already past. expected lists the reminder types in the order they are scheduled.
        /// </summary>
        [Theory]
        [InlineData(600, -10, -10, "MANAGER VIDEO_MULTIPLIER")]
        [InlineData(-10, 300, 100, "MANAGER MARKETING_TITLE VIDEO_REWARD_BONUS")]
        public void GoingToBackgroundSchedulesTheRemindersStillAhead(int videoLeft, int marketingLeft, int bonusLeft, string expected)
        {
            Host.Start();
            int now = ServerTimeController.Timestamp;
            Host.Model.finishVideoPowerUpTimestamp = now + videoLeft;
            Host.Model.finishMarketingTimestamp = now + marketingLeft;
            // Set so the bonus is ready bonusLeft seconds from now: video_reward_time +
            // videoWaitTime = now + bonusLeft.
            Host.Container.ResolveId<UserModel>("localplayer").video_reward_time = now + bonusLeft - MarketConfigurationStaticModel.videoWaitTime;

            Host.Quit();

            var scheduled = Host.Container.Resolve<LocalNotificationDevice>().Scheduled.Select(s => s.notification).ToList();
            // MANAGER comes first, and a reminder is scheduled only for times still ahead. The
            // first row schedules only the video power-up (600); the second schedules marketing
            // and the bonus (300, 100).
            Assert.Equal(expected, string.Join(" ", scheduled.Select(n => n.trackingType)));
            Assert.Equal(Host.Market.GeneralManagerTime, scheduled[0].delay);
            // The second reminder's delay lies at most 2 seconds below the larger of the video and
            // marketing times, e.g. 598 to 600 for 600.
            Assert.InRange(scheduled[1].delay, System.Math.Max(videoLeft, marketingLeft) - 2, System.Math.Max(videoLeft, marketingLeft));
        }
    }
}
