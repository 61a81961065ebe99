using System;
using System.IO;
using IdleMarket.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IdleMarket.Tests
{
    /// <summary>
    /// Starts a new player's game the way example/ does, with its own player data and server
    /// folders, so that every test begins from a fresh start.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "idlemarket-tests", Guid.NewGuid().ToString("N"));

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("IDLEMARKET_DATA", Path.Combine(_folder, "data"));
            Environment.SetEnvironmentVariable("IDLEMARKET_SERVER_DIR", Path.Combine(_folder, "server"));
            zaltanix.coreserver.GameServer.Default = null;
            Host = new GameHost();
        }

        protected GameHost Host { get; }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }
    }
}
