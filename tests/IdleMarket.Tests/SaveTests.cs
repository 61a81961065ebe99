using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using zaltanix.coreserver.controllers;
using zaltanix.kernel;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.Messaging;

namespace IdleMarket.Tests
{
    public class SaveTests : GameTest
    {
        public SaveTests()
        {
            // The server of this test's folder, even if an earlier test set another.
            GameServer.Default = null;
        }

        private static string LocalSave => Path.Combine(Application.persistentDataPath, "market_save.json");

        private static string ServerAccount => Path.Combine(Environment.GetEnvironmentVariable("IDLEMARKET_SERVER_DIR"), "local.json");

        private string Zones() => string.Join(",", Host.Model.zones.Values.Select(z => z.id + z.level));

        /// <summary>Builds the carousel and sends a forced save to the server, as going to background does.</summary>
        private void BuildAndGoToBackground()
        {
            Assert.True(Host.Press("build:CAROUSEL"));
            Engine.SendApplicationPause(true);
            Host.Advance(0.1f);
            Engine.SendApplicationPause(false);
        }

        [Fact]
        public void QuitAndStartAgainContinuesWithTheSameMarket()
        {
            Host.Start();
            BuildAndGoToBackground();
            Host.Model.evolution = 1;
            Host.Advance(2f);
            (string zones, double money, int evolution) before = (Zones(), Host.Model.money, Host.Model.evolution);
            Host.Quit();

            Host.Start();

            Assert.True(Host.Started);
            Assert.Equal(1, Host.Model.zones["CAROUSEL"].level);
            Assert.Equal(before, (Zones(), Host.Model.money, Host.Model.evolution));
        }

        [Fact]
        public void TaskLoadSaveTakesTheLocalThenTheServerSaveAndStartsOverOnUnreadableData()
        {
            Host.Start();
            Assert.True(Host.Press("build:CAROUSEL"));
            Host.Quit();
            // The save sent on quitting reached the server before the program ended.
            Assert.Equal(File.ReadAllText(LocalSave), (string)JObject.Parse(File.ReadAllText(ServerAccount))["saves"]["market"]);

            // No local save: the server's comes back and is kept locally.
            File.Delete(LocalSave);
            Host.Start();
            Assert.Equal(1, Host.Model.zones["CAROUSEL"].level);
            Assert.True(File.Exists(LocalSave));
            Host.Quit();

            // A local save that is not JSON: a new player's market, saved over it.
            File.WriteAllText(LocalSave, "{ not json");
            Host.Start();
            Assert.True(Host.Started);
            Assert.Equal(0, Host.Model.zones["CAROUSEL"].level);
            Assert.Equal(0, JObject.Parse(File.ReadAllText(LocalSave))["generators"].First(g => (string)g["id"] == "CAROUSEL")["level"]);
            BuildAndGoToBackground();
            Host.Quit();

            // Neither a local save nor a server body: the download error starts over too.
            File.Delete(LocalSave);
            var account = JObject.Parse(File.ReadAllText(ServerAccount));
            account["saves"] = new JObject();
            File.WriteAllText(ServerAccount, account.ToString());
            GameServer.Default = null; // a server that reads the files afresh
            Host.Start();
            Assert.True(Host.Started);
            Assert.Equal(0, Host.Model.zones["CAROUSEL"].level);

            // Any other server error stops the start with a login error.
            File.Delete(LocalSave);
            Host.Container.Resolve<CoreServerSettings>().session = null;
            LoginErrorEvent loginError = null;
            Host.Container.Resolve<IMessageBus>().Subscribe<LoginErrorEvent>(e => loginError = e);
            var task = new TaskLoadSave();
            Host.Container.Inject(task);
            task.Start(t => { });
            Host.Advance(0.1f);
            Assert.False(task.IsCompleted);
            Assert.Equal(zaltanix.ErrorCodes.InvalidSession, loginError?.errorCode);
        }

        [Fact]
        public void TimeAwayPaysTheProductionCappedByTheManagerTime()
        {
            Host.Start();
            BuildAndGoToBackground();
            int cap = Host.Market.GeneralManagerTime;
            double oneClient = Host.Model.zones["CAROUSEL"].GetCurrentProductionWithNoVideo();

            double PaidAfter(int seconds)
            {
                double money = Host.Model.money;
                Host.Quit();
                ServerTimeController.OffsetSeconds += seconds;
                Host.Start();
                Host.Advance(2f);
                return Host.Model.money - money;
            }

            try
            {
                double withinCap = PaidAfter(cap);
                double farBeyondCap = PaidAfter(cap * 10);
                Assert.True(withinCap > 0);
                Assert.InRange(farBeyondCap, withinCap - oneClient, withinCap + oneClient);

                // Coming back from background pays the same way.
                Engine.SendApplicationPause(true);
                ServerTimeController.OffsetSeconds += cap * 10;
                double money = Host.Model.money;
                Engine.SendApplicationPause(false);
                Assert.InRange(Host.Model.money - money, withinCap - oneClient, withinCap + oneClient);
            }
            finally
            {
                ServerTimeController.OffsetSeconds = 0;
            }
        }
    }
}
