using Newtonsoft.Json;

namespace Zaltanix.IdleMarket.Model
{
    /// <summary>
    /// The "configuration" section of market.json. The static fields are filled when the static
    /// model loads the file.
    /// </summary>
    public class MarketConfigurationStaticModel
    {
        [JsonProperty] public static int maxCashiers;
        /// <summary>
        /// Seconds a client waits in the waiting zone before being sent away.
        /// </summary>
        [JsonProperty] public static float maxTimeInWaitingZone;
        [JsonProperty] public static float maxTimeInWaitingWCZone;
        /// <summary>
        /// Seconds one watched video adds to the video power-up.
        /// </summary>
        [JsonProperty] public static int videoPowerUpDuration;
        [JsonProperty] public static int maxVideoPowerUpDuration;
        /// <summary>
        /// Seconds between two video rewards.
        /// </summary>
        [JsonProperty] public static int videoWaitTime;

        public float clientSpeed;
        /// <summary>
        /// Earnings multiplier while the video power-up runs.
        /// </summary>
        public double videoMultiplier = 1;
        public double initialMoney;
        /// <summary>
        /// Number of active quest slots.
        /// </summary>
        public int questSlots;
    }
}
