/*
 * Tracks the progress of one active quest slot: its statistic, counter window, progress fraction,
 * display text and money reward.
 */
using Zaltanix.Core.Game.Base.Model.Quests;

namespace Zaltanix.IdleMarket.Quests
{
    public class CurrentQuestModel
    {
        public string currentQuestId = NO_QUEST;
        public Quest.EContext context;
        public double progress;
        public string visualProgress = "";
        public const string NO_QUEST = "-1";
        public string statistic;
        public double startCounter;
        public double objective;
        public double moneyPrize;

        public double VisualObjective
        {
            get
            {
                // This is the width of the counter window, floored at 1: objective 150 and start
                // 100 give 50, and equal values give 1.
                double diff = objective - startCounter;
                if (diff < 1) return 1;
                return diff;
            }
        }
    }
}
