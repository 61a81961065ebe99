// Stand-in for zaltanix.coreserver.calls.quests: quest data as the server sends it, and the claim call.
using Newtonsoft.Json;
using zaltanix.corebase.user;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zenject;

namespace zaltanix.coreserver.calls.quests
{
    /// <summary>
    /// A quest template: goals (statistic, target, context) and rewards (resource, amount), by
    /// index.
    /// </summary>
    public class QuestStaticModel
    {
        public string id;
        public string description;
        public string[] parameters = new string[0];
        public double[] target_values = new double[0];
        public Quest.EContext[] goal_context = new Quest.EContext[0];
        public string[] reward_ids = new string[0];
        public int[] reward_amounts = new int[0];
    }

    /// <summary>
    /// A quest the player holds: its template and per-goal progress.
    /// </summary>
    public class QuestDynamicModel
    {
        public string id;
        public string template_id;
        public bool claimed;
        public bool completed;
        public float[] progress = new float[1];
        public string[] visual_progress = new string[1];
    }

    /// <summary>
    /// A quest group template: its quest templates in order.
    /// </summary>
    public class QuestGroupStaticModel
    {
        public string id;
        public string[] quests = new string[0];
    }

    /// <summary>
    /// The player's quests of one group.
    /// </summary>
    public class QuestGroupDynamicModel
    {
        public string id;
        public string[] quests = new string[0];
    }

    /// <summary>
    /// Claims a quest's reward; the reply's "player" carries the credited account.
    /// </summary>
    public class CallQuestsClaim : CallBase
    {
        [Inject] public CoreServerSettings serverSettings;
        [Inject(Id = "localplayer")] public UserModel player;

        [JsonIgnore] public string QuestGroup { set => AddParameter("group", value); }
        [JsonIgnore] public string QuestId { set => AddParameter("quest_id", value); }
        [JsonIgnore] public string QuestTemplateId { set => AddParameter("template_id", value); }

        [Inject]
        public void OnInject()
        {
            AddParameter("session", serverSettings.session);
            command = "/Quests/Claim";
        }
    }
}
