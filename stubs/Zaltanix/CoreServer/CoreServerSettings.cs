// Stand-in for zaltanix.coreserver settings: the session every call sends.
namespace zaltanix.coreserver
{
    /// <summary>
    /// Connection settings; the session names the player's account on the server stand-in.
    /// </summary>
    public class CoreServerSettings
    {
        public string session = "local";
    }
}
