// Stand-in for zaltanix.coreserver.controllers: the server clock (start time plus engine time plus a settable offset).
using System;
using UnityEngine;
using Zaltanix.Messaging;

namespace zaltanix.coreserver.controllers
{
    /// <summary>
    /// Server time in Unix seconds: the wall clock when the program started, moved on by every
    /// engine tick (so the host's advanced time passes on the server too) and by OffsetSeconds.
    /// Sends SecondElapsedEvent on the bus each time the second changes, until the engine resets.
    /// </summary>
    public class ServerTimeController
    {
        /// <summary>
        /// Sent when the server second changes.
        /// </summary>
        public class SecondElapsedEvent : IMessageBusEvent
        {
        }

        /// <summary>
        /// Seconds added to the wall clock; starts from env var IDLEMARKET_TIME_OFFSET.
        /// </summary>
        public static double OffsetSeconds =
            double.TryParse(Environment.GetEnvironmentVariable("IDLEMARKET_TIME_OFFSET"),
                System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture,
                out var offset) ? offset : 0;

        private static readonly DateTime _start = DateTime.UtcNow;
        private static double _engineSeconds;

        static ServerTimeController()
        {
            Engine.Ticked += deltaTime => _engineSeconds += deltaTime;
        }

        public static DateTime UtcNow => _start.AddSeconds(_engineSeconds + OffsetSeconds);

        public static int Timestamp => (int)new DateTimeOffset(UtcNow).ToUnixTimeSeconds();

        private readonly IMessageBus _messageBus;
        private int _lastTimestamp;

        public ServerTimeController(IMessageBus messageBus)
        {
            _messageBus = messageBus;
            _lastTimestamp = Timestamp;
            Engine.Ticked += OnTicked;
            Engine.Resetting += OnResetting;
        }

        public int GetServerTimestamp()
        {
            return Timestamp;
        }

        private void OnResetting()
        {
            Engine.Ticked -= OnTicked;
            Engine.Resetting -= OnResetting;
        }

        private void OnTicked(float deltaTime)
        {
            var now = Timestamp;
            if (now == _lastTimestamp)
                return;
            _lastTimestamp = now;
            _messageBus.Notify(new SecondElapsedEvent());
        }
    }
}
