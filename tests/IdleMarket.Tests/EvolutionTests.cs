/*
 * Checks buying the next evolution stage. The market restarts at the new stage with its
 * multiplier, while the save written at that moment, the active quests and the video power-up's
 * end time carry over. The stages stop at the last one. Evolve puts in exactly the next stage's
 * cost, buys it through the menu and reads the prestige overlay partway through. It then waits for
 * the sequence to end, so callers find the game running again.
 */
using System.Linq;
using TMPro;
using Xunit;
using zaltanix.input;
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Saves;
using Zaltanix.IdleMarket.UI;
using Zaltanix.Messaging;

namespace IdleMarket.Tests
{
    public class EvolutionTests : GameTest
    {
        /// <summary>
        /// Overwritten by each SaveModelCreatedEvent once the first test subscribes, so it holds
        /// the latest save model created.
        /// </summary>
        private SaveModel _saved;

        /// <summary>
        /// Opens the evolution menu and buys the next stage with the money it costs; returns the
        /// prestige overlay's labels read halfway through the sequence, which then runs to its end.
        /// </summary>
        private string Evolve()
        {
            // Adds the cost of stage evolution + 1, enough for exactly the next stage.
            Host.Market.AddMoneyAmount(Host.Market.GetEvolutionCost(Host.Model.evolution + 1));
            Assert.True(Host.Press("menu:evolution"));
            // Half-second steps let the menu come up before its buttons are pressed.
            Host.Advance(0.5f);
            // Closed and opened again before its close ends, the menu stays up.
            Assert.True(Host.Press("evolution:back"));
            Assert.True(Host.Press("menu:evolution"));
            Host.Advance(0.5f);
            Assert.True(Host.Press("evolution:buy"));
            // Labels are read 4 seconds after buying while the overlay is up. The further 6
            // seconds (10 in all) let the sequence finish, after which no PrestigeMenu remains.
            Host.Advance(4f);
            var prestige = UnityEngine.Object.FindObjectOfType<PrestigeMenu>();
            string labels = string.Join(" ", prestige.GetComponentsInChildren<TMP_Text>().Select(l => l.text));
            Host.Advance(6f);
            return labels;
        }

        [Fact]
        public void BuyingTheNextEvolutionRestartsTheMarketAtIt()
        {
            Host.Start();
            // The event is cast to its own type to reach its saveModel.
            Host.Container.Resolve<IMessageBus>().Subscribe<SaveSystem.SaveModelCreatedEvent>(e => _saved = ((SaveSystem.SaveModelCreatedEvent)e).saveModel);
            double startMoney = Host.Model.money;
            double checkoutsPerMin = Host.Container.Resolve<CheckoutSystem>().GetCheckoutsClientPerMin();
            // Parking is raised to level 5 and a video power-up is started, so evolving can be
            // seen to reset the level and keep the power-up's end time.
            Host.Model.zones["PARKING"].level = 5;
            Host.Gameplay.AddVideoPowerUp();
            Host.Advance(20f);
            MarketModel before = Host.Model;
            string[] quests = before.activeQuests.Select(q => q.currentQuestId).ToArray();

            string prestige = Evolve();

            MarketModel after = Host.Model;
            Assert.Contains("TITLE_1", prestige);
            // +100% on the overlay matches the evolutionMultiplier of 2 checked below.
            Assert.Contains("+100%", prestige);
            Assert.Equal(1, after.evolution);
            // The save made by evolving holds the starting money, not the money earned, while
            // customers served carry over.
            Assert.Equal(startMoney, _saved.money);
            Assert.Equal(1, _saved.evolution);
            Assert.Equal(before.customersServed, _saved.customersServed);
            Assert.Equal(before.finishVideoPowerUpTimestamp, after.finishVideoPowerUpTimestamp);
            Assert.Equal(quests, after.activeQuests.Select(q => q.currentQuestId));
            Assert.Equal(1, after.statistics["REACH_EVOLUTION"]);
            Assert.Equal(1, after.zones["PARKING"].level);
            Assert.Equal(0, after.zones["SECURITY2"].level);
            // The multiplier is 2 after the first stage and 6 after the second.
            Assert.Equal(2d, after.evolutionMultiplier);
            // Only the new market's checkouts count.
            Assert.Equal(checkoutsPerMin, Host.Container.Resolve<CheckoutSystem>().GetCheckoutsClientPerMin());
            Assert.True(Host.Gameplay.IsRunning);
            Assert.False(Host.Container.Resolve<FilteredInputModule>().isFilterEnabled);
            Assert.False(UnityEngine.Object.FindObjectOfType<PrestigeMenu>());
            // elapsedTime growing after the restart shows the game loop runs again.
            double elapsed = after.elapsedTime;
            Host.Advance(2f);
            Assert.True(after.elapsedTime > elapsed);

            Evolve();

            Assert.Equal(2, Host.Model.evolution);
            Assert.Equal(startMoney, _saved.money);
            Assert.Equal(6d, Host.Model.evolutionMultiplier);
            Assert.Equal(checkoutsPerMin, Host.Container.Resolve<CheckoutSystem>().GetCheckoutsClientPerMin());
            Assert.True(Host.Gameplay.IsRunning);
        }

        [Fact]
        public void TheNextStageNeedsItsPriceAndTheLastHasNoNext()
        {
            Host.Start();
            Assert.True(Host.Press("menu:evolution"));
            Host.Advance(0.5f);

            // Without the money, the buy press is taken but nothing happens: evolution stays 0 and
            // readyToEvolve stays false.
            Assert.True(Host.Press("evolution:buy"));
            Host.Advance(10f);
            Assert.Equal(0, Host.Model.evolution);
            Assert.False(Host.Model.readyToEvolve);

            // Each stage up to MaxEvolutionLevel is bought in turn; past it, the buy button no
            // longer takes the press.
            for (int i = 1; i <= Host.Market.MaxEvolutionLevel; i++)
            {
                Evolve();
                Assert.Equal(i, Host.Model.evolution);
            }
            Assert.True(Host.Press("menu:evolution"));
            Host.Advance(0.5f);
            Assert.False(Host.Press("evolution:buy"));
        }
    }
}
