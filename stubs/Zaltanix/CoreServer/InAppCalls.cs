// Stand-in for zaltanix.coreserver.calls.inapp: the in-app purchase validation call.
using Newtonsoft.Json;
using zaltanix.corebase;
using zaltanix.corebase.user;
using Zenject;

namespace zaltanix.coreserver.calls.inapp
{
    /// <summary>
    /// Asks the server to validate an in-app purchase. result: 1 paid, 0 or -1 cancelled, 2 failed;
    /// a paid research comes back in "dynamic", populated into the local game data.
    /// </summary>
    public class CallInApp : CallBase
    {
        [Inject] public CoreServerSettings serverSettings;
        [Inject(Id = "localplayer")] public UserModel player;

        public int result;
        [Inject(Id = "localplayer")] public IGameDynamicModel dynamic;

        [JsonIgnore] public string Sku { set => AddParameter("sku", value); }
        [JsonIgnore] public string Placement { set => AddParameter("placement", value); }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/InApp/Purchase";
        }
    }
}
