// Stand-in for Zaltanix.Core.Analytics: analytics events and a provider that drops them.
using System.Collections.Generic;

namespace Zaltanix.Core.Analytics
{
    public interface IAnalyticsProvider
    {
        void Initialize();

        void SendEvent(object analyticsEvent);
    }

    /// <summary>
    /// Takes the events it is sent; nothing leaves the process.
    /// </summary>
    public class AnalyticsProvider : IAnalyticsProvider
    {
        public void Initialize()
        {
        }

        public void SendEvent(object analyticsEvent)
        {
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

        public ResourceEvent(EType type, string itemType, string itemId, int amount, string currency)
        {
        }
    }

    /// <summary>
    /// A named game-design event with parameters and values.
    /// </summary>
    public class DesignEvent
    {
        public DesignEvent(string name, Dictionary<string, string> parameters, string[] values)
        {
        }
    }
}
