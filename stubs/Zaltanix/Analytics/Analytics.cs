// Stand-in for Zaltanix.Core.Analytics: analytics events and a provider that only records them.
using System.Collections.Generic;

namespace Zaltanix.Core.Analytics
{
    public interface IAnalyticsProvider
    {
        void Initialize();

        void SendEvent(object analyticsEvent);
    }

    /// <summary>
    /// Records the events it is sent; nothing leaves the process.
    /// </summary>
    public class AnalyticsProvider : IAnalyticsProvider
    {
        public readonly List<object> SentEvents = new List<object>();

        public void Initialize()
        {
        }

        public void SendEvent(object analyticsEvent)
        {
            SentEvents.Add(analyticsEvent);
        }
    }

    /// <summary>
    /// A currency gained (Source, Added) or spent (Sink).
    /// </summary>
    public class ResourceEvent
    {
        public enum EType
        {
            Source,
            Added,
            Sink
        }

        public readonly EType type;
        public readonly string itemType;
        public readonly string itemId;
        public readonly int amount;
        public readonly string currency;

        public ResourceEvent(EType type, string itemType, string itemId, int amount, string currency)
        {
            this.type = type;
            this.itemType = itemType;
            this.itemId = itemId;
            this.amount = amount;
            this.currency = currency;
        }
    }

    /// <summary>
    /// A named game-design event with parameters and values.
    /// </summary>
    public class DesignEvent
    {
        public readonly string name;
        public readonly Dictionary<string, string> parameters;
        public readonly string[] values;

        public DesignEvent(string name, Dictionary<string, string> parameters, string[] values)
        {
            this.name = name;
            this.parameters = parameters;
            this.values = values;
        }
    }
}
