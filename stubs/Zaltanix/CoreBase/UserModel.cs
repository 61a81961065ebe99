// Stand-in for zaltanix.corebase.user: the player's account as the game server keeps it.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.quests;
using Zenject;

namespace zaltanix.corebase.user
{
    /// <summary>
    /// The player's account; server replies carrying "player" are populated into it.
    /// </summary>
    public class UserModel
    {
        public string Id;
        /// <summary>
        /// Server timestamp of the last server save; 0 when the server holds none.
        /// </summary>
        public int data_save_time;
        /// <summary>
        /// Server timestamp of the last video reward.
        /// </summary>
        public int video_reward_time;
        public Dictionary<string, UserResource> resources = new Dictionary<string, UserResource>();
    }

    /// <summary>
    /// One currency of the account, e.g. "gems".
    /// </summary>
    public class UserResource
    {
        public int Value;
    }

    /// <summary>
    /// Reads the local player's account and signs it in.
    /// </summary>
    public class UserController
    {
        [Inject(Id = "localplayer")] private UserModel _user;
        [Inject] private CallFactory _callFactory;
        [Inject] private IWarehouse<QuestGroup> _questGroups;

        public int GetResourceAmount(string id)
        {
            return _user.resources.TryGetValue(id, out var resource) ? resource.Value : 0;
        }

        /// <summary>
        /// Fetches the account into the local player model, the player's game data (researches,
        /// quests) into the local game data, and registers the quest groups.
        /// </summary>
        public void Login(Action onSuccess, Action<int> onError = null)
        {
            var call = _callFactory.Create<CallLogin>();
            call.Call(reply =>
            {
                foreach (var group in call.quest_groups)
                {
                    var template = group["template"].ToObject<QuestGroupStaticModel>();
                    _questGroups.Register(template.id, new QuestGroup(template, group["data"].ToObject<QuestGroupDynamicModel>()));
                }
                onSuccess?.Invoke();
            }, reply => onError?.Invoke(reply.errorCode));
        }
    }

    /// <summary>
    /// Signs in: the reply's "player" fills the local player model, "dynamic" the local game data;
    /// "quest_groups" holds each group's template and the player's quests of it.
    /// </summary>
    public class CallLogin : CallBase
    {
        [Inject] public coreserver.CoreServerSettings serverSettings;
        [Inject(Id = "localplayer")] public UserModel player;
        [Inject(Id = "localplayer")] public IGameDynamicModel dynamic;
        public JArray quest_groups;

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/User/Login";
        }
    }
}
