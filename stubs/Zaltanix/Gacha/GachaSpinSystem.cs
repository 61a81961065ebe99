// Stand-in for zaltanix.gacha: buying gacha spins through the game server.
using System;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.gachas;
using Zenject;

namespace zaltanix.gacha
{
    /// <summary>
    /// Launches spins on the server; the reply has put the changed researches into the local
    /// player's game data before the prizes are handed over.
    /// </summary>
    public class GachaSpinSystem
    {
        [Inject] private CallFactory _callFactory;

        public void LaunchSpin(string spinId, Action<GachaPrizesModel[]> onSuccess, Action<int> onError)
        {
            var call = _callFactory.Create<CallGachaSpin>();
            call.SpinId = spinId;
            call.Call(reply => onSuccess?.Invoke(call.prizes), reply => onError?.Invoke(reply.errorCode));
        }
    }
}
