/*
 * Keeps a fixed number of active quest slots in the market model filled with unclaimed quests,
 * measures each slot's progress against market statistics and claims finished quests through a
 * server call. Quest objects are built from a static template plus dynamic data and registered in
 * a warehouse. Each slot holds a CurrentQuestModel recording which statistic and objective count,
 * and its progress is copied back into the quest's data. Initialize must run before other members,
 * since it fetches the market model that nearly everything reads. RefreshQuests runs at start and
 * after every claim: it syncs the slots with the dynamic quest list, then drops warehouse quests
 * that hold no slot.
 */
using System;
using System.Collections.Generic;
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.Base.Model.Quests;
using Zaltanix.Core.Game.Base.Warehouses;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.Utils;
using zaltanix.coreserver.calls;
using zaltanix.coreserver.calls.quests;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Quests
{
    public class QuestController
    {
        /// <summary>
        /// True as soon as any slot is non-null, even if that slot's quest has been claimed.
        /// </summary>
        public bool HasQuests
        {
            get
            {
                foreach (var activeQuest in _marketModel.activeQuests)
                {
                    if (activeQuest != null) return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Counts a slot only if its quest is still in the warehouse, has reached its objective by
        /// the current statistic and is not yet claimed.
        /// </summary>
        public bool HasQuestToClaim
        {
            get
            {
                foreach (var activeQuestProgress in ActiveQuests)
                {
                    if (activeQuestProgress == null) continue;

                    var quest = FindQuest(activeQuestProgress.currentQuestId);
                    if (quest == null) continue;

                    var isCompleted = IsQuestCompleted(quest);
                    if (isCompleted && !quest.IsClaimed) return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Exposes the live slot array from the market model, so writes to its elements change the
        /// stored slots.
        /// </summary>
        public CurrentQuestModel[] ActiveQuests => _marketModel.activeQuests;

        private readonly MarketSystem _marketSystem;
        private readonly MarketGameStaticModel _staticModel;
        private readonly MarketGameDynamicModel _dynamicModel;
        private readonly IWarehouse<Quest> _questsWarehouse;
        private readonly IWarehouse<QuestGroup> _questGroupWarehouse;
        private readonly CallFactory _callFactory;
        private readonly IAnalyticsProvider _analytics;

        /// <summary>
        /// Fetched in Initialize and null before it, so members that read slots fail until then.
        /// </summary>
        private MarketModel _marketModel;
        /// <summary>
        /// A multicast delegate: SetListener adds to it, nothing removes from it, and CompleteQuest
        /// invokes it.
        /// </summary>
        private Action _onQuestCompleted;

        public QuestController(MarketSystem marketSystem, MarketGameStaticModel staticModel,
            [Inject(Id = "localplayer")] MarketGameDynamicModel dynamicModel,
            IWarehouse<Quest> questsWarehouse,
            IWarehouse<QuestGroup> questGroupsWarehouse,
            CallFactory callFactory,
            IAnalyticsProvider analytics)
        {
            this._marketSystem = marketSystem;
            this._staticModel = staticModel;
            this._dynamicModel = dynamicModel;
            this._questsWarehouse = questsWarehouse;
            this._questGroupWarehouse = questGroupsWarehouse;
            this._callFactory = callFactory;
            this._analytics = analytics;
        }

        public void Initialize()
        {
            _marketModel = _marketSystem.GetModel();
            RefreshQuests();            
        }

        /// <summary>
        /// Each finder returns null for a null or empty id before doing any lookup.
        /// </summary>
        public Quest FindQuest(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            return _questsWarehouse.Find(id);
        }

        public QuestStaticModel FindQuestTemplate(string templateId)
        {
            if (string.IsNullOrEmpty(templateId)) return null;
            return _staticModel.GetQuest(templateId);
        }

        public QuestDynamicModel FindQuestData(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;
            return _dynamicModel.GetQuest(id);
        }

        /// <summary>
        /// Scans the slots in order and returns the first one for the id, or null when the quest
        /// holds no slot.
        /// </summary>
        public CurrentQuestModel FindQuestProgress(string id)
        {
            if (string.IsNullOrEmpty(id)) return null;

            foreach (var quest in _marketModel.activeQuests)
            {
                if (quest != null && quest.currentQuestId == id)
                {
                    return quest;
                }
            }

            return null;
        }

        /// <summary>
        /// Only the first goal, first parameter and first reward of the quest are read.
        /// </summary>
        private CurrentQuestModel CreateQuestProgress(Quest quest)
        {
            var questModel = new CurrentQuestModel();
            var statistic = quest.GetParameter(0);
            var target = quest.GetTargetValueDouble(0);

            questModel.currentQuestId = quest.Id;
            questModel.context = quest.GoalContext[0];
            questModel.statistic = statistic;
            // Buy goals count from the statistic's current value: statistic 40 and target 10 give
            // startCounter 40 and objective 50. Other contexts use the target as an absolute
            // objective counted from zero.
            if (quest.GoalContext[0] == Quest.EContext.Buy)
            {
                questModel.startCounter = _marketSystem.GetStatistic(statistic);
                questModel.objective = questModel.startCounter + target;
            }
            else
            {
                questModel.startCounter = 0;
                questModel.objective = target;
            }

            var rewardResource = quest.GetResourceRewardId(0);
            // The money prize is set only for a gold reward; any other resource leaves it at 0.
            questModel.moneyPrize = rewardResource == QuestConstants.MONEY_RESOURCE
                ? quest.GetResourceRewardAmount(0)
                : 0;
            return questModel;
        }

        public Quest CreateQuest(string id)
        {
            // Resolves the template id from the dynamic data, then hands off to the two-argument
            // overload, which looks the data up again.
            var questData = FindQuestData(id);
            if (questData == null)
            {
                Debug.LogError("#Quests# Failed to create quest model for " + id +
                               ". No Dyanmic data with that id found.");
                return null;
            }

            return CreateQuest(id, questData.template_id);
        }

        public Quest CreateQuest(string id, string templateId)
        {
            var questData = FindQuestData(id);
            var questTemplate = FindQuestTemplate(templateId);

            if (questData == null)
            {
                Debug.LogError("#Quests# Failed to create quest model with id " + id + ". No dynamic with that ID.");
                return null;
            }

            if (questTemplate == null)
            {
                Debug.LogError("#Quests# Failed to create quest model with id " + id + " using template " +
                               templateId + ". No template " + templateId + " found.");
                return null;
            }

            // Registered under the dynamic id, so FindQuest(id) returns this object afterwards.
            var quest = new Quest(questTemplate, questData);
            _questsWarehouse.Register(id, quest);
            return quest;
        }

        /// <summary>
        /// Takes the first slot that is empty, whose quest is gone from the warehouse, or whose
        /// quest is claimed, and overwrites it with fresh progress. It does not check whether the
        /// quest already holds a slot; RefreshActiveQuests guards against that with IsActive.
        /// </summary>
        public bool RegisterAsActiveQuest(Quest quest)
        {
            if (quest == null) return false;

            for (int i = 0; i < _marketModel.activeQuests.Length; i++)
            {
                var storedQuest =
                    _marketModel.activeQuests[i] != null ? FindQuest(_marketModel.activeQuests[i].currentQuestId) : null;
                if (storedQuest == null || storedQuest.IsClaimed)
                {
                    var questModel = CreateQuestProgress(quest);
                    _marketModel.activeQuests[i] = questModel;
                    return true;
                }
            }

            // Reached only when every slot holds an unclaimed quest that is still in the
            // warehouse.
            Debug.LogError("#Quests# Unable to register quest " + quest.Id + " of type " + quest.Template.id +
                           " as active quest. No available slot found.");
            return false;
        }

        /// <summary>
        /// True only when the quest is in the warehouse, occupies a slot and is not claimed.
        /// </summary>
        public bool IsActive(string id)
        {
            if (string.IsNullOrEmpty(id)) return false;

            var quest = FindQuest(id);
            if (quest != null)
            {
                foreach (var activeQuest in _marketModel.activeQuests)
                {
                    if (activeQuest != null && activeQuest.currentQuestId == quest.Id)
                    {
                        return !quest.IsClaimed;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Works in two passes. First, claimed quests lose their slots. Then the dynamic quest list
        /// is walked in order: missing Quest objects are created, quests already in a slot are
        /// refreshed and the rest are registered. The counter tracks unclaimed quests handled and
        /// ends the walk once it reaches the slot count, so with 3 slots and 5 unclaimed quests
        /// only the first three are considered.
        /// </summary>
        public void RefreshActiveQuests()
        {
            var activeQuestsIndex = 0;
            // Ids are gathered first and removed afterwards, so the slot array is not changed
            // during the scan.
            var questsToRemoveFromActive = new List<string>();
            foreach (var activeQuest in _marketModel.activeQuests)
            {
                if (activeQuest == null) continue;

                var quest = FindQuest(activeQuest.currentQuestId);
                if (quest != null && quest.IsClaimed)
                {
                    questsToRemoveFromActive.Add(quest.Id);
                }
            }

            foreach (var questId in questsToRemoveFromActive)
            {
                RemoveFromActiveQuests(questId);
            }

            foreach (var questId in _dynamicModel.Quests)
            {
                if (activeQuestsIndex >= _marketModel.activeQuests.Length) return;

                var quest = FindQuest(questId);
                if (quest == null)
                {
                    quest = CreateQuest(questId);
                }

                // A quest whose template is missing cannot be created and is skipped.
                if (quest != null && !quest.IsClaimed)
                {
                    if (IsActive(questId))
                    {
                        RefreshQuestProgress(quest);
                    }
                    else
                    {
                        RegisterAsActiveQuest(quest);
                    }

                    activeQuestsIndex++;
                }
            }
        }

        /// <summary>
        /// Adds to the existing listeners, so passing the same delegate twice makes it fire twice
        /// per completion.
        /// </summary>
        public void SetListener(Action onCompletedListener)
        {
            _onQuestCompleted += onCompletedListener;
        }

        /// <summary>
        /// The quest is marked claimed and completed locally before the server answers, so the UI
        /// does not offer the claim twice; a failure clears the claim, so the quest keeps its slot
        /// and can be claimed again.
        /// </summary>
        public void Claim(string questId, Action<CallQuestsClaim> onSuccess = null, Action<CallQuestsClaim> onError = null)
        {
            // The quest must be in the warehouse; a null result throws when the claim flag is set.
            var quest = FindQuest(questId);
            FindQuestProgress(questId);
            quest.IsClaimed = true;
            quest.IsCompleted = true;
            var request = _callFactory.Create<CallQuestsClaim>();
            request.QuestGroup = QuestConstants.GAME_QUEST_GROUP;
            request.QuestId = questId;
            request.QuestTemplateId = quest.Template.id;
            // On success, a gem reward is reported to analytics. RemoveQuest then drops the quest
            // from the group, warehouse, dynamic model and slots before RefreshQuests fills the
            // freed slots.
            request.Call(rq =>
            {
                if (quest.GetResourceRewardId(0) == "gems")
                {
                    SendGemsAddedAnalytic(quest.Template.id, quest.GetResourceRewardAmount(0));
                }

                RemoveQuest(questId);
                RefreshQuests();
                onSuccess?.Invoke((CallQuestsClaim)rq);
            }, rq =>
            {
                Debug.LogError("#Quests# Quest " + questId + " failed to claim.");
                // Only the claim flag is reset; IsCompleted stays true.
                quest.IsClaimed = false;
                RefreshQuests();
                onError?.Invoke((CallQuestsClaim)rq);
            });
        }

        /// <summary>
        /// Compares the statistic's current value with the slot's stored objective, which for Buy
        /// goals already includes the start value. A quest with no slot is never completed.
        /// </summary>
        public bool IsQuestCompleted(Quest quest)
        {
            if (quest == null) return false;

            var result = false;
            var progress = FindQuestProgress(quest.Id);

            if (progress != null && _marketSystem.GetStatistic(progress.statistic) >= progress.objective)
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Recomputes one slot's fraction and text, then copies both into the quest data.
        /// </summary>
        private void RefreshQuestProgress(Quest quest)
        {
            if (quest == null) return;

            var visualModel = FindQuestProgress(quest.Id);
            // Without a slot, nothing is updated or created; only an error is logged.
            if (visualModel == null)
            {
                Debug.LogError("#Quests# Unable to update quest progress for quest " + quest.Id + " of type " +
                               quest.Template.id + ". No progress found for it. Creating new progress for it.");
                return;
            }

            // Claimed quests show full progress, with the window width on both sides, for example
            // 50 of 50 for a window of 50.
            if (quest.IsClaimed)
            {
                visualModel.progress = 1;
                visualModel.visualProgress =
                    GenerateVisualProgressText(visualModel.VisualObjective, visualModel.VisualObjective);
            }
            else
            {
                var quantity = _marketSystem.GetStatistic(visualModel.statistic);
                if (quantity >= visualModel.objective)
                {
                    // The listener fires only on the move up from below 1, so later refreshes of a
                    // finished quest do not fire it again.
                    if (visualModel.progress < 1) CompleteQuest(quest);
                    visualModel.progress = 1;
                    visualModel.visualProgress =
                        GenerateVisualProgressText(visualModel.VisualObjective, visualModel.VisualObjective);
                }
                else if (visualModel.context == Quest.EContext.Total)
                {
                    // Total goals measure from zero: 30 against an objective of 120 gives 0.25.
                    var progress = quantity / visualModel.objective;
                    visualModel.progress = progress;
                    visualModel.visualProgress = GenerateVisualProgressText(quantity, visualModel.VisualObjective);
                }
                else
                {
                    // Other goals measure inside the window: start 40, objective 50 and statistic
                    // 45 give 5 of 10, which is progress 0.5.
                    var quantityDifference = quantity - visualModel.startCounter;
                    var objectiveDifference = visualModel.objective - visualModel.startCounter;
                    var progress = quantityDifference / objectiveDifference;
                    // A statistic below its start value gives a negative fraction, which is shown
                    // as 0.
                    if (progress <= 0)
                    {
                        visualModel.progress = 0;
                        visualModel.visualProgress =
                            GenerateVisualProgressText(0, visualModel.VisualObjective);
                    }
                    else if (progress >= 1)
                    {
                        visualModel.progress = 1;
                        visualModel.visualProgress =
                            GenerateVisualProgressText(visualModel.VisualObjective, visualModel.VisualObjective);
                    }
                    else
                    {
                        visualModel.progress = progress;
                        visualModel.visualProgress =
                            GenerateVisualProgressText(quantityDifference, objectiveDifference);
                    }
                }
            }

            // Runs after every branch, so the quest data matches the slot after each refresh.
            LinkProgressFromLocalQuest(quest);
        }

        /// <summary>
        /// Refreshes every occupied slot; a slot whose quest has left the warehouse passes null,
        /// which RefreshQuestProgress ignores.
        /// </summary>
        public void RefreshActiveQuestsProgress()
        {
            foreach (var activeQuest in _marketModel.activeQuests)
            {
                if (activeQuest == null) continue;
                var quest = FindQuest(activeQuest.currentQuestId);
                RefreshQuestProgress(quest);
            }
        }

        /// <summary>
        /// Assumes the quest has a slot, which RefreshQuestProgress checks before calling.
        /// </summary>
        private void CompleteQuest(Quest quest)
        {
            var progress = FindQuestProgress(quest.Id);
            progress.progress = 1;
            _onQuestCompleted?.Invoke();
        }

        /// <summary>
        /// Values under one million use the no-decimal formatter and larger ones the short-unit
        /// formatter. The result reads current, space, unit, slash, total, space, unit.
        /// </summary>
        public static string GenerateVisualProgressText(double current, double total)
        {
            string currentUnit;
            string currentFormatted = current < 1000 * 1000 ? current.ToShortNoDecimalsUnit(out currentUnit) : current.ToShortUnit(out currentUnit);
            
            string totalUnit;
            string totalFormatted = total < 1000 * 1000 ? total.ToShortNoDecimalsUnit(out totalUnit) : total.ToShortUnit(out totalUnit);
            return currentFormatted + " " + currentUnit + "/" + totalFormatted + " " + totalUnit;
        }

        /// <summary>
        /// Order matters: the slots are synced before the cleanup, which removes every warehouse
        /// quest that IsActive rejects.
        /// </summary>
        private void RefreshQuests()
        {
            RefreshActiveQuests();
            RemoveOldQuests();
        }

        private void RemoveOldQuests()
        {
            // Ids are collected first because RemoveQuest unregisters quests from the warehouse
            // being enumerated here.
            var questsToRemove = new List<string>();
            foreach (var quest in _questsWarehouse)
            {
                if (!IsActive(quest.Id)) questsToRemove.Add(quest.Id);
            }

            foreach (var questToRemove in questsToRemove)
            {
                RemoveQuest(questToRemove);
            }
        }

        private void RemoveQuest(Quest quest)
        {
            if (quest == null) return;
            RemoveQuest(quest.Id);
        }

        /// <summary>
        /// Removes the quest from the game quest group, the warehouse, the dynamic model and every
        /// slot.
        /// </summary>
        private void RemoveQuest(string questId)
        {
            if (string.IsNullOrEmpty(questId)) return;

            var group = _questGroupWarehouse.Find(QuestConstants.GAME_QUEST_GROUP);
            if (group != null)
            {
                group.Quests.Remove(questId);
            }

            _questsWarehouse.Unregister(questId);
            _dynamicModel.RemoveQuest(questId);
            _questsWarehouse.Unregister(questId);
            RemoveFromActiveQuests(questId);
        }

        /// <summary>
        /// Works out how many quests are finished from the ids still left in the game group's data.
        /// </summary>
        public int GetCompletedQuestsAmount()
        {
            if (_questGroupWarehouse == null) return 0;

            var group = _questGroupWarehouse.Find(QuestConstants.GAME_QUEST_GROUP);
            if (group == null || group.Template == null || group.Template.quests == null) return 0;

            // With fewer than 3 left, the finished count is the template count minus the remaining
            // count: 60 templates with 2 left give 58.
            if (group.Data.quests.Length < 3) return group.Template.quests.Length - group.Data.quests.Length;

            int highestIndex = 0;
            for (int i = 0; i < group.Data.quests.Length; i++)
            {
                var quest = FindQuest(group.Data.quests[i]);
                if (quest != null)
                {
                    int questIndex = 0;
                    // Finds the quest's position in the group's template list; an unknown template
                    // ends at the list length.
                    for (int j = 0; j < group.Template.quests.Length; j++)
                    {
                        if (quest.Template.id == group.Template.quests[j]) break;
                        questIndex++;
                    }

                    if (questIndex > highestIndex)
                    {
                        highestIndex = questIndex;
                    }
                }
            }

            // The finished count is the highest remaining position minus the remaining count plus
            // 1, so highest position 12 with 3 left gives 10. A negative result, for example when
            // none of the remaining quests is in the warehouse, returns the template count
            // instead.
            if (highestIndex - group.Data.quests.Length + 1 < 0) return group.Template.quests.Length;

            return highestIndex - group.Data.quests.Length + 1;
        }

        public int GetTotalQuestsAmount()
        {
            // Falls back to a fixed 60 when the group or its template list is unavailable.
            if (_questGroupWarehouse == null) return 60;

            var group = _questGroupWarehouse.Find(QuestConstants.GAME_QUEST_GROUP);
            if (group == null || group.Template == null || group.Template.quests == null) return 60;
            return group.Template.quests.Length;
        }

        /// <summary>
        /// Clears every slot with the id, not just the first.
        /// </summary>
        private void RemoveFromActiveQuests(string questId)
        {
            for (int i = 0; i < _marketModel.activeQuests.Length; i++)
            {
                if (_marketModel.activeQuests[i] != null && _marketModel.activeQuests[i].currentQuestId == questId)
                {
                    _marketModel.activeQuests[i] = null;
                }
            }
        }

        private void LinkProgressFromLocalQuest(Quest quest)
        {
            if (quest == null) return;
            if (quest.Data == null) return;

            var progressModel = FindQuestProgress(quest.Id);
            if (progressModel != null)
            {
                // Writes only the first goal's entry, narrowing the progress to float.
                quest.Data.progress[0] = (float) progressModel.progress;
                quest.Data.visual_progress[0] = progressModel.visualProgress;
            }
            else
            {
                Debug.LogError("#Quests# Unable to link progress to quest " + quest.Id +
                               ". No quest progress data found.");
            }
        }

        /// <summary>
        /// Reports the gems as added with source "QUEST"; the caller passes the quest template id,
        /// not the dynamic quest id.
        /// </summary>
        private void SendGemsAddedAnalytic(string questId, int gemsAmount)
        {
            var eventResource = new ResourceEvent(ResourceEvent.EType.Added, "QUEST", questId, gemsAmount, "gems");
            _analytics.SendEvent(eventResource);
        }
    }
}
