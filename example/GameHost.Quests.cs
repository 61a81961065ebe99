using System.Reflection;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.UI.Widgets;

namespace IdleMarket.Example
{
    public partial class GameHost
    {
        /// <summary>
        /// As in the quest card prefab, a card's claim button is one button (shown interactable
        /// once the quest is completed, and wired by the card); the card of slot N names it
        /// "claimQuestN".
        /// </summary>
        partial void WireQuestButtons()
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;
            FieldInfo claimButton = typeof(QuestWidget).GetField("_claimButton", flags);
            FieldInfo marketButton = typeof(QuestWidget).GetField("_marketButton", flags);
            var panel = UnityEngine.Object.FindObjectOfType<QuestsPanel>();
            var widgets = (QuestWidget[])typeof(QuestsPanel).GetField("_questWidgets", flags).GetValue(panel);
            for (int i = 0; i < widgets.Length; i++)
            {
                var button = (MarketButton)claimButton.GetValue(widgets[i]);
                UnityEngine.Object.Destroy(((MarketButton)marketButton.GetValue(widgets[i])).gameObject);
                marketButton.SetValue(widgets[i], button);
                button.name = "claimQuest" + (i + 1);
            }
        }
    }
}
