/*
 * Covers rewards from videos and taps: the VIP helicopter's gems or money, a booster extended by a
 * second video, the money van that ends its tutorial, and the video power-up. BringHelicopter
 * starts the game, sets the VIP van's cash probability, taps the first van and waits for the
 * helicopter. The VIP zone is unavailable while the helicopter is there and free again once it
 * leaves. Static values a test changes, GameServer.VipGems and the power-up duration, are reset in
 * finally blocks so later tests are not affected.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using zaltanix.coreserver;
using zaltanix.corebase.user;
using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Parking.MoneyVans;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.VIP;

namespace IdleMarket.Tests
{
    public class RewardTests : GameTest
    {
        public RewardTests()
        {
            // A server of this test's own, with no VIP gems set aside by earlier tests.
            GameServer.Default = null;
        }

        private VIPSystem Vip => Host.Container.Resolve<VIPSystem>();

        private int Gems => Host.Container.ResolveId<UserModel>("localplayer").resources["gems"].Value;

        /// <summary>
        /// Claims the first money van, which ends the MoneyVans tutorial, so the VIP helicopter comes
        /// once its delay has passed. cashProbability -1 makes the VIP bring gems, 100 money.
        /// </summary>
        private VIPHelicopter BringHelicopter(float cashProbability)
        {
            Host.Start();
            // Changes VIP_0 in the shared static model before any VIP reward is drawn.
            Host.Container.Resolve<MarketGameStaticModel>().GetMoneyVan("VIP_0").cashProbability = cashProbability;
            // 50 seconds bring the first money van, which by 40 seconds is not yet waiting.
            Host.Advance(50f);
            Assert.True(Vip.IsVIPZoneAvailable);
            Assert.True(Host.Tap("vanViews0"));
            // 12 seconds for the helicopter to arrive and take the VIP zone.
            Host.Advance(12f);
            Assert.False(Vip.IsVIPZoneAvailable);
            return Object.FindObjectOfType<VIPHelicopter>();
        }

        [Fact]
        public void VipHelicopterVideoCreditsItsGemsAndTheHelicopterLeaves()
        {
            VIPHelicopter helicopter = BringHelicopter(-1f);
            // Its particle system playing shows the helicopter is active.
            Assert.True(helicopter.GetComponentInChildren<ParticleSystem>().isPlaying);
            int gems = Gems;

            Assert.True(Host.Tap("clickDetector"));
            Assert.True(helicopter.HasGemsAsReward);
            Assert.True(Host.Press("watchButton"));
            Host.Advance(1f);

            // The video credits exactly GameServer.VipGems, and the game runs again afterwards.
            Assert.Equal(gems + GameServer.VipGems, Gems);
            Assert.True(Host.Gameplay.IsRunning);
            // 11 more seconds: the helicopter leaves, its object is deactivated and the zone is
            // free.
            Host.Advance(11f);
            Assert.True(Vip.IsVIPZoneAvailable);
            Assert.False(helicopter.gameObject.activeSelf);
        }

        /// <summary>
        /// Two ways to a money reward: cash drawn (probability 100), or gems drawn (-1) while the
        /// server has 0 VIP gems to give.
        /// </summary>
        [Theory]
        [InlineData(100f, 5)]
        [InlineData(-1f, 0)]
        public void VipHelicopterVideoPaysMoneyWhenDrawnOrWhenTheServerHasNoGems(float cashProbability, int serverGems)
        {
            GameServer.VipGems = serverGems;
            try
            {
                VIPHelicopter helicopter = BringHelicopter(cashProbability);
                Assert.True(Host.Tap("clickDetector"));
                Assert.False(helicopter.HasGemsAsReward);
                double reward = Vip.CalculateMoneyReward(helicopter.MoneyRewardMultiplier);
                double money = Host.Model.money;
                int gems = Gems;

                Assert.True(Host.Press("watchButton"));

                // The range allows up to one second of production on top of the reward while the
                // press is handled.
                Assert.InRange(Host.Model.money - money, reward, reward + Host.Model.TotalProductionPerSecond);
                Assert.Equal(gems, Gems);
            }
            finally
            {
                GameServer.VipGems = 5;
            }
        }

        [Fact]
        public void ClosingTheVipPopupWithoutVideoSendsTheHelicopterAwayUnpaid()
        {
            BringHelicopter(100f);
            Assert.True(Host.Tap("clickDetector"));
            double money = Host.Model.money;

            // Closes the popup directly, with no video watched.
            Host.Container.Resolve<UISystem>().Popups.HideCurrentPopup();
            Host.Advance(11f);

            Assert.True(Vip.IsVIPZoneAvailable);
            // Only production during the 11 seconds may be added; 12 seconds' worth gives a
            // margin.
            Assert.InRange(Host.Model.money - money, 0, 12 * Host.Model.TotalProductionPerSecond);
        }

        [Fact]
        public void BoosterVideoBoostsItsZonesForItsTimeAndASecondOneExtendsIt()
        {
            Host.Start();
            // Boosters last as long as a video power-up; a short one keeps the test quick.
            int duration = MarketConfigurationStaticModel.videoPowerUpDuration;
            // With 3-second boosters, the first video at 0 s ends the boost at 3 s. The second
            // video at 1 s must move the end past 5 s; e.g. with 3 seconds added it ends at 6 s.
            // So the zones are still boosted at 5 s and no longer at 6.5 s.
            MarketConfigurationStaticModel.videoPowerUpDuration = 3;
            try
            {
                BoostersSystem boosters = Host.Container.Resolve<BoostersSystem>();

                Assert.True(Host.Press("booster:Checkouts"));
                // The open popup's background covers the buttons behind it.
                Assert.False(Host.Press("booster:Bus"));
                Assert.True(Host.Press("watchButton"));
                // Only the Checkouts booster starts; it boosts the SECURITY1 zone and not the
                // shops.
                Assert.True(boosters.IsBoosted(BoosterType.Checkouts));
                Assert.True(Host.Model.zones["SECURITY1"].IsBoosted);
                Assert.False(boosters.IsBoosted(BoosterType.Shops));
                Host.Advance(1f);
                Assert.True(Host.Press("booster:Checkouts"));
                Assert.True(Host.Press("watchButton"));
                Host.Advance(0.5f);
                // A checkout built while the booster runs is boosted too, until it ends.
                Host.Market.AddMoneyAmount(1000);
                Assert.True(Host.Press("build:SECURITY2"));

                Host.Advance(3.5f);
                Assert.True(Host.Model.zones["SECURITY1"].IsBoosted && Host.Model.zones["SECURITY2"].IsBoosted);
                Host.Advance(1.5f);
                Assert.False(boosters.IsBoosted(BoosterType.Checkouts));
                Assert.False(Host.Model.zones["SECURITY1"].IsBoosted || Host.Model.zones["SECURITY2"].IsBoosted);
            }
            finally
            {
                MarketConfigurationStaticModel.videoPowerUpDuration = duration;
            }
        }

        [Fact]
        public void MoneyVanComesAfterItsDelayAndATapPaysItAndEndsItsTutorial()
        {
            Host.Start();
            // No van waits after 40 seconds, and exactly one after 50.
            Host.Advance(40f);
            Assert.DoesNotContain(Object.FindObjectsOfType<MoneyVanView>(), v => v.IsWaiting);
            Host.Advance(10f);
            MoneyVanView van = Object.FindObjectsOfType<MoneyVanView>().Single(v => v.IsWaiting);
            double pay = van.Money;
            double money = Host.Model.money;

            Assert.True(Host.Tap(van.name));

            // The range allows one second of production on top of the van's pay.
            Assert.InRange(Host.Model.money - money, pay, pay + Host.Model.TotalProductionPerSecond);
            Assert.False(van.IsWaiting);
            Assert.Equal(1, Host.Market.GetStatistic("TRUCKS_COLLECTED"));
            Assert.True(Host.Container.Resolve<TutorialSystem>().IsCompleted(ETutorial.MoneyVans));
        }

        [Fact]
        public void PowerUpVideoStartsTheVideoPowerUp()
        {
            Host.Start();
            Assert.False(Host.Model.IsVideoPowerUpActive);

            // The press plays the video at once, and the game runs again right after.
            Assert.True(Host.Press("video:powerup"));

            Assert.True(Host.Model.IsVideoPowerUpActive);
            Assert.True(Host.Gameplay.IsRunning);
        }
    }
}
