// Stand-in for Game.Scripts.Events (the maker's app-level events): the game leaving and returning from background.
using Zaltanix.Messaging;

namespace Game.Scripts.Events
{
    /// <summary>The application was paused (sent to background).</summary>
    public class GameGoesToBackgroundEvent : IMessageBusEvent
    {
    }

    /// <summary>The application was resumed from background.</summary>
    public class GameReturnsFromBackgroundEvent : IMessageBusEvent
    {
    }
}
