/*
 * Builds a session-authenticated server request when it is injected. VIPSystem runs it when a VIP
 * rolls a gems reward and reads prizeGems on success.
 */
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using Zenject;

namespace Zaltanix.IdleMarket.VIP.Calls
{
    public class CallCalculateVIPGems : CallBase
    {
        public class Factory : CallCreator<CallCalculateVIPGems> { }

        [Inject] public CoreServerSettings serverSettings;

        public int prizeGems;

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/User/DroneKill";
        }
    }
}
