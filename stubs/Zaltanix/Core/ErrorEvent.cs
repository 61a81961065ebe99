// Stand-in for Zaltanix.Core.Analytics (the maker's analytics): the error event a game reports to the analytics provider.
namespace Zaltanix.Core.Analytics
{
    /// <summary>
    /// An error worth reporting: a short type ("ERROR", "CATCH"), its severity and a message.
    /// </summary>
    public class ErrorEvent
    {
        public enum ESeverity
        {
            WARNING,
            Fatal
        }

        public ErrorEvent(string type, ESeverity severity, string message)
        {
        }
    }
}
