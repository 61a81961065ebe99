// Stand-in for zaltanix.kernel (the maker's boot kernel): the global notifier and the login error event.
using Zaltanix.Messaging;

namespace zaltanix.kernel
{
    /// <summary>
    /// Notifies events to everyone listening on the game's message bus (MessageBus implements it).
    /// </summary>
    public interface IMessageBusGlobalSubscriber
    {
        void Notify<T>(T busEvent) where T : IMessageBusEvent;
    }

    /// <summary>
    /// Raised when the player's session or data could not be loaded from the server.
    /// </summary>
    public class LoginErrorEvent : IMessageBusEvent
    {
        public enum LoginErrorEventCode
        {
            Other
        }

        public readonly int errorCode;

        public LoginErrorEvent(LoginErrorEventCode code, int errorCode)
        {
            this.errorCode = errorCode;
        }
    }
}
