/*
 * Builds the local push notifications to schedule from the current game state. When a MarketSystem
 * is in the scene, it always adds a manager notification. It adds video multiplier and marketing
 * rocket notifications only while their end timestamps are still ahead of server time, and a video
 * reward bonus notification while GameplaySystem reports time left. Every entry is built by
 * CreateNotification, which takes its title from the app name and its texts from localization
 * keys. Without a MarketSystem it returns null.
 */
using zaltanix.corebase;
using zaltanix.coreserver.controllers;
using Zaltanix.IdleMarket.Market;
using zaltanix.localpushnotification;
using System;
using System.Collections.Generic;
using Zenject;
using UnityEngine;

namespace Zaltanix.IdleMarket.LocalNotification
{
    public class MarketLocalNotificationGenerator : LocalPushNotificationGenerator
    {
        /// <summary>
        /// When true, CreateNotification logs each notification's texts and delay before building
        /// it.
        /// </summary>
        private bool isDebug;

        [Inject] GameSettings _gameSettings;
        [Inject] ServerTimeController _serverTimeController;

        public override PendingNotification[] GenerateNotifications()
        {
            MarketSystem mSystem = GameObject.FindObjectOfType<MarketSystem>();
            if (mSystem == null)
            {
                // The result is null rather than an empty array when no market exists, so callers
                // must handle null.
                return null;
            }

            List<PendingNotification> result = new List<PendingNotification>();
            // The remaining times below are an end timestamp minus this value, and they are passed
            // on as the delay in seconds.
            int currentServerTime = _serverTimeController.GetServerTimestamp();

            //MANAGER
            float managerWakeUpTime = mSystem.GeneralManagerTime;
            // GeneralManagerTime is passed straight through as the delay, with no subtraction from
            // server time. The key serves both as the localization prefix and as the tracking
            // type.
            PendingNotification managerNotification = CreateNotification("MANAGER", managerWakeUpTime, "MANAGER");
            result.Add(managerNotification);

            //Multiplicador por vídeo
            var model = mSystem.GetModel();
            if(model != null)
            {
                // For example, an end timestamp of 1000 with a server time of 940 gives 60
                // seconds. Expired or unset boosts give zero or less and are skipped.
                int timeVideoMultiplierLeft = model.finishVideoPowerUpTimestamp - currentServerTime;
                if (timeVideoMultiplierLeft > 0)
                {
                    //VideoMultiplier
                    PendingNotification videoMultiplierNotification = CreateNotification("VIDEO_MULTIPLIER", timeVideoMultiplierLeft, "VIDEO_MULTIPLIER");
                    result.Add(videoMultiplierNotification);
                }

                //Cohete de marketing
                int timeMarketingRocketLeft = model.finishMarketingTimestamp - currentServerTime;
                if (timeMarketingRocketLeft > 0)
                {
                    PendingNotification marketingRocketNotification = CreateNotification("MARKETING_TITLE", timeMarketingRocketLeft, "MARKETING_TITLE");
                    result.Add(marketingRocketNotification);
                }
            }

            //Velodoers
            GameplaySystem gameplaySystem = GameObject.FindObjectOfType<GameplaySystem>();
            if (gameplaySystem != null)
            {
                int timeVelodoersLeft = gameplaySystem.GetVideoBonusTimeLeft();
                if (timeVelodoersLeft > 0)
                {
                    //Velodoers
                    PendingNotification velodoersNotification = CreateNotification("DAILY_REWARD", timeVelodoersLeft, "VIDEO_REWARD_BONUS");
                    result.Add(velodoersNotification);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// The texts are looked up in the NATIVE table as key plus "_TITLE" and key plus "_TICKER".
        /// For example, "MANAGER" reads "MANAGER_TITLE" for the subtitle and "MANAGER_TICKER" for
        /// the ticker.
        /// </summary>
        private PendingNotification CreateNotification(string key, double duration, string trackingType)
        {
            string title = _gameSettings.APP_NAME;
            string subtitle = Language.Get(key + "_TITLE", "NATIVE");
            string ticker = Language.Get(key + "_TICKER", "NATIVE");

            if (isDebug)
            {
                KeyValuePair<string, TimeSpan> notificationTime = new KeyValuePair<string, TimeSpan>(key, TimeSpan.FromSeconds(duration));
                // TimeSpan.Hours covers only 0 to 23, so a delay of a day or more is logged
                // without its days.
                Debug.LogError("NOTIFICATION: " + " TITLE: " + title + " SUBTITLE: " + subtitle + 
                    " DURATION: " + notificationTime.Value.Hours + " : " +
                    notificationTime.Value.Minutes + " : " +
                    notificationTime.Value.Seconds);
            }

            return new PendingNotification(title, subtitle, ticker, trackingType, duration, -1, false);
        }
    }
}
