// Stand-in for Zaltanix.Core.Game.Base.Model.Quests: a quest and a quest group, template plus player data.
using System.Collections.Generic;
using zaltanix.coreserver.calls.quests;

namespace Zaltanix.Core.Game.Base.Model.Quests
{
    /// <summary>
    /// A quest the player holds: its template (goals, rewards) and its dynamic data (progress).
    /// </summary>
    public class Quest
    {
        /// <summary>
        /// How a goal counts: Buy counts from the statistic's value when the quest starts, Total
        /// counts the statistic's absolute value.
        /// </summary>
        public enum EContext
        {
            Total,
            Buy
        }

        public Quest(QuestStaticModel template, QuestDynamicModel data)
        {
            Template = template;
            Data = data;
        }

        public QuestStaticModel Template { get; }

        public QuestDynamicModel Data { get; }

        public string Id => Data.id;

        public bool IsClaimed
        {
            get => Data.claimed;
            set => Data.claimed = value;
        }

        public bool IsCompleted
        {
            get => Data.completed;
            set => Data.completed = value;
        }

        public EContext[] GoalContext => Template.goal_context;

        public string GetParameter(int goal) => Template.parameters[goal];

        public double GetTargetValueDouble(int goal = 0) => Template.target_values[goal];

        public string GetResourceRewardId(int reward) => Template.reward_ids[reward];

        public int GetResourceRewardAmount(int reward = 0) => Template.reward_amounts[reward];

        public float GetProgress() => Data.progress[0];

        public string GetVisualProgress() => Data.visual_progress[0];
    }

    /// <summary>
    /// A group of quests: its template's ordered quest templates and the player's quest ids.
    /// </summary>
    public class QuestGroup
    {
        public QuestGroup(QuestGroupStaticModel template, QuestGroupDynamicModel data)
        {
            Template = template;
            Data = data;
            Quests = new List<string>(data.quests);
        }

        public QuestGroupStaticModel Template { get; }

        public QuestGroupDynamicModel Data { get; }

        /// <summary>
        /// Ids of the group's quests still held.
        /// </summary>
        public List<string> Quests { get; }
    }
}
