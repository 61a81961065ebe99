/*
 * Builds a server call that stores a body under a name with a time value; injection adds the
 * session and the save command, and each write-only property adds its own parameter.
 */
using zaltanix.coreserver;
using zaltanix.coreserver.calls;
using UnityEngine;
using Zenject;
using Newtonsoft.Json;

namespace Zaltanix.IdleMarket.Saves
{
    public class CallSaveData : CallBase
    {
        [Inject] public CoreServerSettings serverSettings;

        /// <summary>
        /// The int is sent as its decimal string, so 120 becomes "120".
        /// </summary>
        [JsonIgnore] public int dataTime { set => AddParameter("data_time", value.ToString()); }
        [JsonIgnore] public string dataName { set { AddParameter("data_name", value);}}
        [JsonIgnore] public string body { set { AddParameter("body", value); }}

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/Save/SaveData";
        }

        public class Factory : CallCreator<CallSaveData>
        {
        }
    }
}
