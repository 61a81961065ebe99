/*
 * Builds a server call that requests named saved data; once injected, it carries the session and
 * the load command, and the dataName setter adds the name.
 */
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using UnityEngine;
using Zenject;
using Newtonsoft.Json;

namespace Zaltanix.IdleMarket.Saves
{
    public class CallLoadData : CallBase
    {
        [Inject] public CoreServerSettings serverSettings;
        public string body;

        [JsonIgnore] public string dataName { set => AddParameter("data_name", value); }

        [Inject]
        public void OnInject()
        {
            // Zenject fills injected fields before it calls injected methods, so serverSettings is
            // already set when this runs.
            AddParameter("session", serverSettings.session);
            command = "/Save/LoadData";
        }

        public class Factory : CallCreator<CallLoadData>
        {
        }
    }
}
