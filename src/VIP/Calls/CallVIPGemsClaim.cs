/*
 * Builds a session-authenticated server request when it is injected. VIPSystem runs it to confirm
 * a gems claim, showing the gems on success and paying the money reward on failure.
 */
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using zaltanix.corebase.user;
using Zenject;

namespace Zaltanix.IdleMarket.VIP.Calls
{
    public class CallVIPGemsClaim : CallBase
    {
        public class Factory : CallCreator<CallVIPGemsClaim> { }

        [Inject] public CoreServerSettings serverSettings;
        [Inject(Id = "localplayer")] public UserModel player;

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/User/DroneClaim";
        }
    }
}
