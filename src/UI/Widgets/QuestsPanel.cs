using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Quests;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    /// <summary>
    /// The active quests, one QuestWidget per quest slot; a widget's claim button claims its quest.
    /// </summary>
    public class QuestsPanel : MonoBehaviour
    {
        [SerializeField] private QuestWidget[] _questWidgets;

        [Inject] private QuestController _questController;
        [Inject] private MarketSystem _marketSystem;

        public void Initialize()
        {
            foreach (var widget in _questWidgets)
            {
                widget.OnClaimCallback = OnClaim;
            }
            Refresh();
        }

        /// <summary>
        /// Widgets of empty slots, of slots holding a claimed quest and beyond the slots are hidden.
        /// </summary>
        public void Refresh()
        {
            var slots = _questController.ActiveQuests;
            for (int i = 0; i < _questWidgets.Length; i++)
            {
                var quest = i < slots.Length && slots[i] != null ? _questController.FindQuest(slots[i].currentQuestId) : null;
                if (quest == null || quest.IsClaimed)
                {
                    _questWidgets[i].gameObject.SetActive(false);
                    continue;
                }

                if (_questWidgets[i].Id != quest.Id)
                {
                    _questWidgets[i].SetData(quest);
                }
                _questWidgets[i].RefreshVisuals();
            }
        }

        /// <summary>
        /// Gems come with the server's answer; a money reward is the market's own and is added
        /// once the server accepts the claim.
        /// </summary>
        private void OnClaim(string questId)
        {
            double moneyPrize = _questController.FindQuestProgress(questId).moneyPrize;
            _questController.Claim(questId, call => _marketSystem.AddMoneyAmount(moneyPrize));
        }
    }
}
