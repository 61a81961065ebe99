// Stand-in for the Zaltanix game server: an in-process server answering the game's calls in JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.coreserver.calls.gachas;
using zaltanix.coreserver.calls.quests;
using zaltanix.inapp;

namespace zaltanix.coreserver
{
    /// <summary>
    /// Keeps each account (by session) in memory and in a JSON file, and answers commands.
    /// Game rules (spins, quests, in-apps, researches) come from the static data JSON files.
    /// </summary>
    public class GameServer
    {
        /// <summary>
        /// Test hook: when true an in-app purchase is answered as paid; otherwise it fails unpaid.
        /// </summary>
        public static bool InAppPaid;
        /// <summary>
        /// Gems a new account starts with.
        /// </summary>
        public static int StartingGems;
        /// <summary>
        /// Gems a VIP passenger is worth.
        /// </summary>
        public static int VipGems = 5;

        private static GameServer _default;

        /// <summary>
        /// The server calls go to: the one keeping its files in IDLEMARKET_SERVER_DIR (or the temp
        /// dir) as that setting is now. Setting null makes the next one read its files afresh.
        /// </summary>
        public static GameServer Default
        {
            get
            {
                var folder = Environment.GetEnvironmentVariable("IDLEMARKET_SERVER_DIR")
                             ?? Path.Combine(Path.GetTempPath(), "idlemarket-server");
                if (_default?._folder != folder)
                    _default = new GameServer(folder);
                return _default;
            }
            set => _default = value;
        }

        private readonly string _folder;
        private readonly Dictionary<string, Account> _accounts = new Dictionary<string, Account>();
        private readonly Random _random = new Random();
        private StaticData _data;

        private GameServer(string folder)
        {
            _folder = folder;
        }

        /// <summary>
        /// Static data read from the Data/*.json files beside the program, unless LoadStaticData
        /// gave other.
        /// </summary>
        internal StaticData Data => _data ??= StaticData.FromFolder(Path.Combine(AppContext.BaseDirectory, "Data"));

        public void LoadStaticData(string json)
        {
            _data = new StaticData();
            _data.Add(JToken.Parse(json));
        }

        /// <summary>
        /// Answers a command with a JSON object, or null with an error code.
        /// </summary>
        public string Handle(string command, IReadOnlyDictionary<string, string> parameters, out int errorCode)
        {
            errorCode = 0;
            try
            {
                var session = Get(parameters, "session");
                var account = GetAccount(session);
                JObject reply;
                switch (command)
                {
                    case "/User/Login": reply = Login(account); break;
                    case "/Save/SaveData": reply = SaveData(account, parameters); break;
                    case "/Save/LoadData": reply = LoadData(account, parameters); break;
                    case "/Gacha/Spin": reply = Spin(account, Get(parameters, "spin_id")); break;
                    case "/Quests/Claim": reply = ClaimQuest(account, parameters); break;
                    case "/User/DroneKill": reply = CalculateVipGems(account); break;
                    case "/User/DroneClaim": reply = ClaimVipGems(account); break;
                    case "/InApp/Purchase": reply = Purchase(account, Get(parameters, "sku")); break;
                    default: throw new ServerError(ErrorCodes.UnknownCommand);
                }

                reply["player"] = JObject.FromObject(account.player);
                Store(session, account);
                return reply.ToString(Formatting.None);
            }
            catch (ServerError error)
            {
                errorCode = error.Code;
                return null;
            }
        }

        /// <summary>
        /// Answers the whole game data: researches and quests, and each quest group with the
        /// player's quests of it.
        /// </summary>
        private JObject Login(Account account)
        {
            var groups = new JArray();
            foreach (var group in Data.questGroups)
            {
                var held = account.quests.Values.Where(q => group.quests.Contains(q.template_id)).Select(q => q.id);
                groups.Add(new JObject
                {
                    ["template"] = JObject.FromObject(group),
                    ["data"] = JObject.FromObject(new QuestGroupDynamicModel { id = group.id, quests = held.ToArray() })
                });
            }

            return new JObject
            {
                ["dynamic"] = new JObject
                {
                    ["premium_researches"] = JObject.FromObject(account.researches),
                    ["quests"] = JObject.FromObject(account.quests)
                },
                ["quest_groups"] = groups
            };
        }

        private JObject SaveData(Account account, IReadOnlyDictionary<string, string> parameters)
        {
            account.saves[Get(parameters, "data_name")] = Get(parameters, "body");
            account.player.data_save_time = int.Parse(Get(parameters, "data_time"));
            return new JObject();
        }

        private JObject LoadData(Account account, IReadOnlyDictionary<string, string> parameters)
        {
            if (!account.saves.TryGetValue(Get(parameters, "data_name"), out var body))
                throw new ServerError(ErrorCodes.ErrorDownloadingGameData);
            return new JObject { ["body"] = body };
        }

        /// <summary>
        /// Charges the spin's gems, then draws amount_by_rarity[tier] figures of that tier, each a
        /// random research worth one token; repeated researches are merged into one prize.
        /// </summary>
        private JObject Spin(Account account, string spinId)
        {
            if (!Data.spins.TryGetValue(spinId, out var spin))
                throw new ServerError(ErrorCodes.NotFound);
            Spend(account, "gems", spin.amount);

            var prizes = new List<GachaPrizesModel>();
            for (var tier = 0; tier < spin.amount_by_rarity.Length; tier++)
            {
                var pool = Data.researches.Values.Where(r => r.tier == tier).ToList();
                for (var i = 0; i < spin.amount_by_rarity[tier] && pool.Count > 0; i++)
                {
                    var id = pool[_random.Next(pool.Count)].id;
                    var prize = prizes.Find(p => p.json == id);
                    if (prize == null)
                        prizes.Add(prize = new GachaPrizesModel { json = id });
                    prize.value++;
                }
            }

            var changed = new JObject();
            foreach (var prize in prizes)
            {
                changed[prize.json] = JObject.FromObject(AddTokens(account, Data.researches[prize.json], prize.value));
            }

            return new JObject
            {
                ["prizes"] = JArray.FromObject(prizes),
                ["dynamic"] = new JObject { ["premium_researches"] = changed }
            };
        }

        /// <summary>
        /// A new research starts at level 0; TokensNeeded[level] tokens raise it one level, up to
        /// max_level, where leftover tokens are dropped.
        /// </summary>
        private static Research AddTokens(Account account, ResearchData data, int tokens)
        {
            if (!account.researches.TryGetValue(data.id, out var research))
                account.researches[data.id] = research = new Research { templateId = data.id };
            research.tokens += tokens;
            while (research.level < data.max_level && research.tokens >= (int)data.TokensNeeded[research.level])
            {
                research.tokens -= (int)data.TokensNeeded[research.level];
                research.level++;
            }

            if (research.level >= data.max_level)
                research.tokens = 0;
            return research;
        }

        /// <summary>
        /// Credits every reward of a quest the player holds, which then leaves the player's quests.
        /// </summary>
        private JObject ClaimQuest(Account account, IReadOnlyDictionary<string, string> parameters)
        {
            var questId = Get(parameters, "quest_id");
            if (!account.quests.TryGetValue(questId, out var quest))
                throw new ServerError(ErrorCodes.NotFound);
            if (!Data.quests.TryGetValue(quest.template_id, out var template))
                throw new ServerError(ErrorCodes.NotFound);

            for (var i = 0; i < template.reward_ids.Length && i < template.reward_amounts.Length; i++)
            {
                Resource(account, template.reward_ids[i]).Value += template.reward_amounts[i];
            }

            account.quests.Remove(questId);
            return new JObject();
        }

        /// <summary>
        /// Sets aside VipGems for the next VIP claim.
        /// </summary>
        private JObject CalculateVipGems(Account account)
        {
            account.pending_vip_gems.Add(VipGems);
            return new JObject { ["prizeGems"] = VipGems };
        }

        /// <summary>
        /// Credits the oldest gems set aside by a VIP calculation.
        /// </summary>
        private JObject ClaimVipGems(Account account)
        {
            if (account.pending_vip_gems.Count == 0)
                throw new ServerError(ErrorCodes.NothingToClaim);
            Resource(account, "gems").Value += account.pending_vip_gems[0];
            account.pending_vip_gems.RemoveAt(0);
            return new JObject();
        }

        /// <summary>
        /// Unpaid (result 2) unless InAppPaid. A paid item whose resource is a research raises
        /// that research by amount levels (up to max_level); any other resource is credited.
        /// </summary>
        private JObject Purchase(Account account, string sku)
        {
            if (!Data.inApps.TryGetValue(sku, out var item))
                throw new ServerError(ErrorCodes.NotFound);
            if (!InAppPaid)
                return new JObject { ["result"] = 2 };

            var reply = new JObject { ["result"] = 1 };
            if (Data.researches.TryGetValue(item.GetResourceType(), out var data))
            {
                var research = AddTokens(account, data, 0);
                research.level = Math.Min(data.max_level, research.level + item.GetResourceAmount());
                research.tokens = 0;
                reply["dynamic"] = new JObject { ["premium_researches"] = new JObject { [data.id] = JObject.FromObject(research) } };
            }
            else
            {
                Resource(account, item.GetResourceType()).Value += item.GetResourceAmount();
            }

            return reply;
        }

        private static void Spend(Account account, string resourceId, int amount)
        {
            var resource = Resource(account, resourceId);
            if (resource.Value < amount)
                throw new ServerError(ErrorCodes.NotEnoughResources);
            resource.Value -= amount;
        }

        private static UserResource Resource(Account account, string id)
        {
            if (!account.player.resources.TryGetValue(id, out var resource))
                account.player.resources[id] = resource = new UserResource();
            return resource;
        }

        private static string Get(IReadOnlyDictionary<string, string> parameters, string name)
        {
            if (!parameters.TryGetValue(name, out var value) || value == null)
                throw new ServerError(name == "session" ? ErrorCodes.InvalidSession : ErrorCodes.BadRequest);
            return value;
        }

        private Account GetAccount(string session)
        {
            if (_accounts.TryGetValue(session, out var account))
                return account;

            var path = PathOf(session);
            if (File.Exists(path))
            {
                account = JsonConvert.DeserializeObject<Account>(File.ReadAllText(path));
            }
            else
            {
                account = new Account { player = new UserModel { Id = Guid.NewGuid().ToString("N") } };
                account.player.resources["gems"] = new UserResource { Value = StartingGems };
                // A new player holds every quest of every group, in the group's order.
                foreach (var group in Data.questGroups)
                {
                    for (var i = 0; i < group.quests.Length; i++)
                    {
                        var id = group.id + "_" + (i + 1);
                        account.quests[id] = new QuestDynamicModel { id = id, template_id = group.quests[i] };
                    }
                }
            }

            _accounts[session] = account;
            return account;
        }

        private void Store(string session, Account account)
        {
            Directory.CreateDirectory(_folder);
            File.WriteAllText(PathOf(session), JsonConvert.SerializeObject(account, Formatting.Indented));
        }

        private string PathOf(string session) => Path.Combine(_folder, session + ".json");

        private class ServerError : Exception
        {
            public readonly int Code;

            public ServerError(int code)
            {
                Code = code;
            }
        }

        private class Account
        {
            public UserModel player;
            public Dictionary<string, string> saves = new Dictionary<string, string>();
            public Dictionary<string, Research> researches = new Dictionary<string, Research>();
            public Dictionary<string, QuestDynamicModel> quests = new Dictionary<string, QuestDynamicModel>();
            public List<int> pending_vip_gems = new List<int>();
        }

        private class Research
        {
            public string templateId;
            public int level;
            public int tokens;
        }

        internal class ResearchData
        {
            public string id;
            public int tier;
            public int max_level;
            public double[] TokensNeeded = new double[0];
        }

        /// <summary>
        /// Items found anywhere in the static JSON by their fields: researches (TokensNeeded and
        /// tier), spins (amount_by_rarity), quest templates (reward_ids), quest groups (quests, a
        /// list of template ids), in-apps (sku).
        /// </summary>
        internal class StaticData
        {
            public readonly Dictionary<string, ResearchData> researches = new Dictionary<string, ResearchData>();
            public readonly Dictionary<string, GachaSpinStaticModel> spins = new Dictionary<string, GachaSpinStaticModel>();
            public readonly Dictionary<string, QuestStaticModel> quests = new Dictionary<string, QuestStaticModel>();
            public readonly Dictionary<string, InAppStaticModel> inApps = new Dictionary<string, InAppStaticModel>();
            public readonly List<QuestGroupStaticModel> questGroups = new List<QuestGroupStaticModel>();

            public static StaticData FromFolder(string folder)
            {
                var data = new StaticData();
                if (Directory.Exists(folder))
                {
                    foreach (var file in Directory.GetFiles(folder, "*.json").OrderBy(f => f))
                        data.Add(JToken.Parse(File.ReadAllText(file)));
                }

                return data;
            }

            public void Add(JToken token)
            {
                if (token is JObject item)
                {
                    var id = (string)item["id"];
                    if (item["sku"] != null)
                        inApps[(string)item["sku"]] = item.ToObject<InAppStaticModel>();
                    else if (id != null && item["amount_by_rarity"] != null)
                        spins[id] = item.ToObject<GachaSpinStaticModel>();
                    else if (id != null && item["reward_ids"] != null)
                        quests[id] = item.ToObject<QuestStaticModel>();
                    else if (id != null && item["TokensNeeded"] != null && item["tier"] != null)
                        researches[id] = item.ToObject<ResearchData>();
                    else if (id != null && item["quests"] is JArray ids && ids.All(q => q.Type == JTokenType.String))
                        questGroups.Add(item.ToObject<QuestGroupStaticModel>());
                }

                foreach (var child in token.Children())
                    Add(child is JProperty property ? property.Value : child);
            }
        }
    }
}
