// Stand-in for zaltanix.coreserver.calls.gachas: the gacha spin call and its prizes.
using Newtonsoft.Json;
using zaltanix.corebase;
using zaltanix.corebase.user;
using Zenject;

namespace zaltanix.coreserver.calls.gachas
{
    /// <summary>
    /// One prize: a premium research id and the tokens won for it.
    /// </summary>
    public class GachaPrizesModel
    {
        public string json;
        public int value;
    }

    /// <summary>
    /// Buys a gacha spin with gems; the reply holds the prizes, the account ("player") and the
    /// changed researches ("dynamic", populated into the local game data).
    /// </summary>
    public class CallGachaSpin : CallBase
    {
        [Inject] public CoreServerSettings serverSettings;
        [Inject(Id = "localplayer")] public UserModel player;

        public GachaPrizesModel[] prizes;
        [Inject(Id = "localplayer")] public IGameDynamicModel dynamic;

        [JsonIgnore] public string SpinId { set => AddParameter("spin_id", value); }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/Gacha/Spin";
        }
    }
}
