/*
 * Tests gem-paid gacha spins against the local game server. A spin costs 50 gems, and its prize
 * tokens raise a premium research. A player without enough gems is refused. On a maxed research,
 * leftover tokens turn into money. ServerDrawsOnly and StartingGems are set before Host.Start so
 * the game starts on that data and gem count. The constructor and Dispose reset these static
 * server fields around each test.
 */
using System;
using System.Linq;
using TMPro;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using Xunit;
using zaltanix.coreserver;
using zaltanix.corebase.user;
using Zaltanix.IdleMarket.Gacha;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Widgets;

namespace IdleMarket.Tests
{
    public class GachaTests : GameTest, IDisposable
    {
        public GachaTests()
        {
            // Drops any server an earlier test left; GameTest's constructor has already run before
            // this line.
            GameServer.Default = null;
        }

        private int Gems => Host.Container.Resolve<UserController>().GetResourceAmount("gems");

        private PremiumResearchDynamicModel Research(string id) =>
            Host.Container.ResolveId<MarketGameDynamicModel>("localplayer").GetPremiumResearch(id);

        /// <summary>
        /// The server draws only from this research, as tier 0: a spin's figures all go to it.
        /// </summary>
        private void ServerDrawsOnly(string research, int maxLevel, string tokensNeeded, int figures)
        {
            // Builds the static data JSON by concatenation. tokensNeeded is inserted as is, e.g.
            // "2,4,8,16,32" gives a five-entry TokensNeeded array, and figures becomes the single
            // amount_by_rarity entry.
            GameServer.Default.LoadStaticData("{\"researches\":[{\"id\":\"" + research + "\",\"tier\":0,\"max_level\":" + maxLevel +
                ",\"TokensNeeded\":[" + tokensNeeded + "]}],\"gacha_spins\":[{\"id\":\"SPIN_REGULAR\",\"amount\":50,\"amount_by_rarity\":[" + figures + "]}]}");
        }

        /// <summary>Opens the shop and the spin's panel, presses buy and taps through the prizes.</summary>
        private void BuyRegularSpin()
        {
            Assert.True(Host.Press("menu:shop"));
            Assert.True(Host.Press("gacha:SPIN_REGULAR"));
            Assert.True(Host.Press("gacha:buy"));
            Host.Advance(1f);
            // Taps through at most 10 prizes, 3 seconds apart, stopping at the first tap the host
            // refuses.
            for (int i = 0; i < 10 && Host.Press("gacha:tap"); i++)
            {
                Host.Advance(3f);
            }
        }

        [Fact]
        public void SpinSpendsItsGemsAndRaisesTheResearchWhoseBonusShows()
        {
            ServerDrawsOnly("EMPLOYEE_COST", 5, "2,4,8,16,32", 3);
            // 60 gems less the spin's 50 leaves the 10 checked below.
            GameServer.StartingGems = 60;
            Host.Start();
            double hirePrice = Host.Model.zones["CAROUSEL"].GetCostNextEmployee();

            BuyRegularSpin();

            Assert.Equal(10, Gems);
            // 3 figures: 2 tokens buy level 1, and the 1 left counts toward the next level's 4, as
            // the card's 1/4 shows.
            Assert.Equal((1, 1), (Research("EMPLOYEE_COST").level, Research("EMPLOYEE_COST").tokens));
            // Level 1 of EMPLOYEE_COST lowers the next hire's price by 5%, compared to 6 decimal
            // places.
            Assert.Equal(hirePrice * 0.95, Host.Model.zones["CAROUSEL"].GetCostNextEmployee(), 6);
            Assert.False(Host.Gameplay.IsGachaAnimationActive);
            Assert.True(Object.FindObjectOfType<ShopMenu>() != null);

            // The collection's card shows the new level, the tokens toward the next and the bonus.
            Assert.True(Host.Press("menu:collection"));
            var card = Object.FindObjectsOfType<EpicResearchWidget>().Single(widget => widget.name == "EMPLOYEE_COST");
            var labels = card.GetComponentsInChildren<TMP_Text>().ToDictionary(label => label.name, label => label.text);
            Assert.Equal(("1", "1/4", "+5%"), (labels["levelValueLabel"], labels["progressLabel"], labels["bonusLabel"]));
        }

        [Fact]
        public void SpinWithoutTheGemsIsRefusedAndSpendsNothing()
        {
            // One gem short of the 50 a spin costs.
            GameServer.StartingGems = 49;
            Host.Start();

            BuyRegularSpin();
            // The buy button is left not interactable, no animation runs, and no premium research
            // is created.
            Assert.False(Object.FindObjectsOfType<Button>().Single(button => button.name == "gacha:buy").IsInteractable());
            Assert.False(Host.Gameplay.IsGachaAnimationActive);
            Assert.Equal(49, Gems);
            Assert.Empty(Host.Container.ResolveId<MarketGameDynamicModel>("localplayer").premiumResearches);
        }

        [Fact]
        public void LeftoverTokensOfAMaxedResearchPayMoney()
        {
            // Max level 1 reached with 8 tokens, and 8 figures a spin. The first spin maxes the
            // research, so all of the second spin's tokens are left over.
            ServerDrawsOnly("QUALITY_SEAL", 1, "8", 8);
            GameServer.StartingGems = 100;
            Host.Start();
            Host.Model.money = 1e6;
            // Levelling the carousel gives a production per minute above zero, on which the payout
            // is based.
            Host.Market.LevelUpGenerator("CAROUSEL");
            BuyRegularSpin();
            Assert.Equal(1, Research("QUALITY_SEAL").level);

            double money = Host.Model.money;
            double perMinute = Host.Model.TotalProductionPerMinute;
            BuyRegularSpin();

            // All 8 tokens are left over; QUALITY_SEAL is tier 2, paid at twice the production per minute.
            double paid = Object.FindObjectOfType<GachaAnimationController>().MoneyFromTokens;
            Assert.True(perMinute > 0);
            // 8 tokens × production per minute × 2, e.g. 30 a minute pays 480.
            Assert.Equal(8 * perMinute * 2, paid, 6);
            // >= because production keeps adding money while the spin plays.
            Assert.True(Host.Model.money >= money + paid);
        }

        void IDisposable.Dispose()
        {
            // Resets the static server fields, then runs GameTest's Dispose to delete the test
            // folder.
            GameServer.StartingGems = 0;
            GameServer.Default = null;
            Dispose();
        }
    }
}
