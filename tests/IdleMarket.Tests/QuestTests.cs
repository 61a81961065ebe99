/*
 * Checks the three quest slots of a new game: their starting templates, completion by building or
 * by the attended-customers statistic, claims paying money or gems, and a claim the server
 * refuses. SlotTemplate maps a slot's current quest id to its template id through the
 * QuestController resolved from the container on each use. Claim buttons are pressed by name,
 * claimQuest1 to claimQuest3 for slots 0 to 2, and appear on screen once their quest can be
 * claimed.
 */
using System.Collections.Generic;
using Xunit;
using zaltanix.corebase.user;
using zaltanix.coreserver;
using Zaltanix.IdleMarket.Quests;

namespace IdleMarket.Tests
{
    public class QuestTests : GameTest
    {
        private QuestController Quests => Host.Container.Resolve<QuestController>();

        private string SlotTemplate(int slot) => Quests.FindQuest(Quests.ActiveQuests[slot].currentQuestId).Template.id;

        [Fact]
        public void BuildingCompletesTheQuestAndItsClaimPaysMoneyAndBringsTheNextQuest()
        {
            Host.Start();
            // A new game's slots, in order.
            Assert.Equal(new[] { "Q_BUILD_CAROUSEL", "Q_CUSTOMERS_CAROUSEL", "Q_PARKING_3" }, new[] { SlotTemplate(0), SlotTemplate(1), SlotTemplate(2) });
            Assert.DoesNotContain("claimQuest1", Host.Screen());

            Assert.True(Host.Press("build:CAROUSEL"));
            Host.Advance(0.1f);
            Assert.Equal(1, Quests.ActiveQuests[0].progress);
            Assert.Contains("claimQuest1", Host.Screen());

            double money = Host.Model.money;
            Assert.True(Host.Press("claimQuest1"));
            Host.Advance(0.1f);
            // The claim pays 50 and puts the next template into the same slot.
            Assert.Equal(money + 50, Host.Model.money);
            Assert.Equal("Q_LEVEL_CAROUSEL_10", SlotTemplate(0));
        }

        [Fact]
        public void ServedCustomersCompleteTheirQuestAndAGemsQuestPaysGems()
        {
            Host.Start();
            // As PeopleController counts each customer a shop attends.
            Host.Market.AddToStatistic("ATTENDEDCUSTOMERS_CAROUSEL", 19);
            // 19 of 20 customers give progress 0.95, and the 20th makes the quest claimable.
            Assert.Equal(0.95, Quests.ActiveQuests[1].progress, 3);
            Assert.False(Quests.HasQuestToClaim);
            Host.Market.AddToStatistic("ATTENDEDCUSTOMERS_CAROUSEL", 1);
            Assert.True(Quests.HasQuestToClaim);

            Host.Model.money = 1000;
            // Two parking levels complete the third slot's quest, whose claim pays 5 gems.
            Host.Market.LevelUpGenerator("PARKING");
            Host.Market.LevelUpGenerator("PARKING");
            Host.Advance(0.1f);
            var user = Host.Container.ResolveId<UserModel>("localplayer");
            int gems = user.resources["gems"].Value;
            Assert.True(Host.Press("claimQuest3"));
            Host.Advance(0.1f);
            Assert.Equal(gems + 5, user.resources["gems"].Value);
            // Slot 2 is refilled with Q_LEVEL_CAROUSEL_10, as slot 0 is after its claim in the
            // first test.
            Assert.Equal("Q_LEVEL_CAROUSEL_10", SlotTemplate(2));
        }

        [Fact]
        public void AClaimTheServerRefusesKeepsTheQuestUnpaidAndClaimable()
        {
            Host.Start();
            Host.Press("build:CAROUSEL");
            Host.Advance(0.1f);
            // The server refuses a claim of a quest it no longer holds.
            var parameters = new Dictionary<string, string> { ["session"] = "local", ["quest_id"] = Quests.ActiveQuests[0].currentQuestId };
            // Claims the quest on the server directly with the local session, so the server no
            // longer holds it when the button is pressed below.
            Assert.NotNull(GameServer.Default.Handle("/Quests/Claim", parameters, out _));

            double money = Host.Model.money;
            Assert.True(Host.Press("claimQuest1"));
            Host.Advance(0.1f);
            // After the refusal, money, the slot's template and the quest's data are unchanged,
            // and the claim button remains.
            Assert.Equal(money, Host.Model.money);
            Assert.Equal("Q_BUILD_CAROUSEL", SlotTemplate(0));
            Assert.NotNull(Quests.FindQuestData(parameters["quest_id"]));
            Assert.Contains("claimQuest1", Host.Screen());
        }
    }
}
