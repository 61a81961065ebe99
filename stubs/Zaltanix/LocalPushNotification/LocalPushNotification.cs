// Stand-in for zaltanix.localpushnotification: local reminders scheduled when the game goes to background, held by a device stand-in.
using System;
using System.Collections.Generic;
using Game.Scripts.Events;
using zaltanix.coreserver.controllers;
using Zaltanix.Messaging;

namespace zaltanix.localpushnotification
{
    /// <summary>
    /// App-wide settings shown in notifications.
    /// </summary>
    public class GameSettings
    {
        public string APP_NAME = "Idle Market";
    }

    /// <summary>
    /// A reminder to show after delay seconds.
    /// </summary>
    public class PendingNotification
    {
        public readonly string subtitle;
        public readonly string trackingType;
        public readonly double delay;

        public PendingNotification(string title, string subtitle, string ticker, string trackingType, double delay,
            int id, bool repeat)
        {
            this.subtitle = subtitle;
            this.trackingType = trackingType;
            this.delay = delay;
        }
    }

    /// <summary>
    /// Builds the reminders of one part of the game.
    /// </summary>
    public abstract class LocalPushNotificationGenerator
    {
        /// <summary>
        /// May return null when there is nothing to remind.
        /// </summary>
        public abstract PendingNotification[] GenerateNotifications();
    }

    /// <summary>
    /// The device's notification center stand-in: lists what it holds.
    /// </summary>
    public class LocalNotificationDevice
    {
        public readonly List<(DateTime fireTime, PendingNotification notification)> Scheduled =
            new List<(DateTime, PendingNotification)>();

        public void Schedule(PendingNotification notification)
        {
            Scheduled.Add((ServerTimeController.UtcNow.AddSeconds(notification.delay), notification));
            UnityEngine.Debug.Log($"notification scheduled: {notification.trackingType} in {notification.delay:0} s \"{notification.subtitle}\"");
        }

        public void CancelAll()
        {
            Scheduled.Clear();
        }
    }

    /// <summary>
    /// When the game goes to background, replaces the device's reminders with those of every
    /// registered generator.
    /// </summary>
    public class LocalPushNotificationSystem
    {
        private readonly LocalNotificationDevice _device;
        private readonly List<LocalPushNotificationGenerator> _generators = new List<LocalPushNotificationGenerator>();

        public LocalPushNotificationSystem(IMessageBus messageBus, LocalNotificationDevice device)
        {
            _device = device;
            messageBus.Subscribe<GameGoesToBackgroundEvent>(OnGameGoesToBackground);
        }

        public void Register(LocalPushNotificationGenerator generator)
        {
            _generators.Add(generator);
        }

        private void OnGameGoesToBackground(GameGoesToBackgroundEvent busEvent)
        {
            _device.CancelAll();
            foreach (var generator in _generators)
            {
                var notifications = generator.GenerateNotifications();
                if (notifications == null)
                    continue;
                foreach (var notification in notifications)
                    _device.Schedule(notification);
            }
        }
    }
}
