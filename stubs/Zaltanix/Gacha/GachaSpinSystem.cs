// Stand-in for zaltanix.gacha: buying gacha spins through the game server.
using System;
using Newtonsoft.Json;
using zaltanix.corebase;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.gachas;
using Zenject;

namespace zaltanix.gacha
{
    /// <summary>
    /// Launches spins on the server; on success the changed researches are populated into the
    /// local player's game data before the prizes are handed over.
    /// </summary>
    public class GachaSpinSystem
    {
        [Inject] private CallFactory _callFactory;
        [Inject(Id = "localplayer", Optional = true)] private IGameDynamicModel _dynamicModel;

        public void LaunchSpin(string spinId, Action<GachaPrizesModel[]> onSuccess, Action<int> onError)
        {
            var call = _callFactory.Create<CallGachaSpin>();
            call.SpinId = spinId;
            call.Call(reply =>
            {
                if (call.dynamic != null && _dynamicModel != null)
                    JsonConvert.PopulateObject(call.dynamic.ToString(), _dynamicModel);
                onSuccess?.Invoke(call.prizes ?? new GachaPrizesModel[0]);
            }, reply => onError?.Invoke(reply.errorCode));
        }
    }
}
