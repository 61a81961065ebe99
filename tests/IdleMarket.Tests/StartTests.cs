/*
 * Each test starts the host fixture inherited from GameTest and checks it through its model,
 * gameplay state, container and button presses. The tests cover market ticking, pause handling,
 * and the timing of the video power-up.
 */
using Game.Scripts.Events;
using Xunit;
using Zaltanix.Messaging;
using zaltanix.coreserver.controllers;
using zaltanix.video.events;
using Zaltanix.IdleMarket.Model;

namespace IdleMarket.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void StartRunsInitAndTicksTheMarket()
        {
            Host.Start();

            Assert.True(Host.Started);
            Assert.True(Host.Gameplay.IsRunning);
            Assert.Equal(1, Host.Model.zones["PARKING"].level);
            double before = Host.Model.elapsedTime;
            Host.Advance(2f);
            // Advancing 2 seconds must add between 2 and 2.1 to elapsedTime, which allows a small
            // overshoot from ticking.
            Assert.InRange(Host.Model.elapsedTime - before, 2d, 2.1d);
        }

        [Fact]
        public void PauseButtonStopsAndResumesTheGame()
        {
            Host.Start();

            Assert.True(Host.Press("pauseButton"));
            Assert.False(Host.Gameplay.IsRunning);
            // The same button toggles, so the first press stops gameplay and the second resumes
            // it.
            Assert.True(Host.Press("pauseButton"));
            Assert.True(Host.Gameplay.IsRunning);

            var bus = Host.Container.Resolve<IMessageBus>();
            int background = 0, foreground = 0;
            bus.Subscribe<GameGoesToBackgroundEvent>(e => background++);
            bus.Subscribe<GameReturnsFromBackgroundEvent>(e => foreground++);
            // A pause followed by a resume must publish exactly one background event and one
            // return event.
            UnityEngine.Engine.SendApplicationPause(true);
            UnityEngine.Engine.SendApplicationPause(false);
            Assert.Equal((1, 1), (background, foreground));

            // A video stops the game while it plays, and its close resumes it.
            bool runningDuringVideo = true;
            // The flag records IsRunning at the moment the video starts. It begins true, so the
            // assertion also fails if StartedVideo never fires.
            bus.Subscribe<StartedVideo>(e => runningDuringVideo = Host.Gameplay.IsRunning);
            Assert.True(Host.Press("video:powerup"));
            Assert.False(runningDuringVideo);
            Assert.True(Host.Gameplay.IsRunning);
        }

        [Fact]
        public void VideoPowerUpExtendsItsEndAndStopsAtTheCap()
        {
            Host.Start();
            int now = Host.Container.Resolve<ServerTimeController>().GetServerTimestamp();

            Host.Gameplay.AddVideoPowerUp();
            int duration = MarketConfigurationStaticModel.videoPowerUpDuration;
            // The upper bound tolerates the server clock moving one unit after now was read.
            Assert.InRange(Host.Model.finishVideoPowerUpTimestamp, now + duration, now + duration + 1);
            // Repeated additions must clamp the end at now plus the cap rather than keep extending
            // it.
            for (int i = 0; i < 10; i++)
            {
                Host.Gameplay.AddVideoPowerUp();
            }
            int cap = MarketConfigurationStaticModel.maxVideoPowerUpDuration;
            Assert.InRange(Host.Model.finishVideoPowerUpTimestamp, now + cap, now + cap + 1);
        }
    }
}
