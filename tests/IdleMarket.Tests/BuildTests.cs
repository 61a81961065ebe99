/*
 * Drives a started Host through named button presses and direct market calls, and checks how
 * purchases change money, zone levels, hired staff, research, parking upgrades and the bus events.
 * Each test starts the host, moves the balance with AddMoneyAmount, presses buttons and then
 * compares money, levels and event counts in tuples. Every press is asserted to return true, even
 * when the purchase is refused. Time passes only through Advance, so waits on riders and scores
 * are counted in simulated seconds.
 */
using System.Linq;
using Xunit;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.Messaging;

namespace IdleMarket.Tests
{
    public class BuildTests : GameTest
    {
        [Fact]
        public void BuildingAShopChargesItsPriceCountsItAndNotifies()
        {
            Host.Start();
            // Adding the difference sets the balance to exactly 20000, whatever the starting
            // money.
            Host.Market.AddMoneyAmount(20000 - Host.Model.money);
            int built = 0;
            Host.Container.Resolve<IMessageBus>().Subscribe<ShopBuildEvent>(e => built++);
            GeneratorModel wheel = Host.Model.zones["FERRIS_WHEEL"];

            Assert.True(Host.Press("build:FERRIS_WHEEL"));
            // A balance of 17000 means the first Ferris wheel build cost 3000, and the shop
            // counter and the event each went up by one.
            Assert.Equal((17000d, 1, 1, 1), (Host.Model.money, wheel.level, Host.Model.shopsBuilded, built));
            Assert.Equal("ferris_wheel_1(Clone)", Host.Market.FindView("FERRIS_WHEEL").VisualElement.name);
            Assert.True(Host.Press("build:FERRIS_WHEEL"));
            Assert.True(Host.Press("hire:FERRIS_WHEEL"));
            Assert.True(Host.Press("parking:cameras"));
            // After the second build, the hire and the parking cameras, the expected total taken
            // is 3540 + 8000 + 500 = 12040.
            Assert.Equal(17000d - 3540 - 8000 - 500, Host.Model.money);
            Assert.Equal((2, 2, 1, 1), (wheel.level, wheel.TotalEmployees, Host.Model.zones["PARKING"].camerasBought, built));
        }

        [Fact]
        public void ALevelUpChangesTheProductWhereTheStaticDataSays()
        {
            Host.Start();
            GeneratorModel carousel = Host.Model.zones["CAROUSEL"];
            Host.Market.AddMoneyAmount(2000);
            var changes = new System.Collections.Generic.List<int>();
            Host.Container.Resolve<IMessageBus>().Subscribe<ShopProductChangedEvent>(e => changes.Add(e.productIndex));

            // Nine builds from the starting level leave the carousel at level 9, still on product
            // 0. The tenth build further down reaches level 10.
            for (int i = 0; i < 9; i++)
            {
                Assert.True(Host.Press("build:CAROUSEL"));
            }
            Assert.Equal(0, carousel.ProductIndex);
            // The look changes while customers ride it; they still finish their ride.
            GeneratorViewBase view = Host.Market.FindView("CAROUSEL");
            // Waits at most 600 steps of 0.5 s (300 s) until a Man is under the carousel's visual,
            // so the level-up below happens while someone is riding.
            for (int i = 0; i < 600 && view.VisualElement.GetComponentsInChildren<Zaltanix.IdleMarket.People.Man>().Length == 0; i++)
            {
                Host.Advance(0.5f);
            }
            Host.Advance(2f);
            Assert.True(Host.Press("build:CAROUSEL"));
            Assert.Equal((10, 1, 1.25f), (carousel.level, carousel.ProductIndex, carousel.GetMultiplierForProduct(carousel.ProductIndex)));
            Assert.Equal(new[] { 1 }, changes);
            Assert.Equal("carousel_2(Clone)", view.VisualElement.name);
            // The count is read after the change of look; within the next 300 s it must grow by
            // more than 15.
            double attended = Host.Market.GetStatistic("ATTENDEDCUSTOMERS_CAROUSEL");
            Host.Advance(300f);
            // Riders lost with the old look would hold the carousel, and its queue would stay full.
            Assert.True(Host.Market.GetStatistic("ATTENDEDCUSTOMERS_CAROUSEL") > attended + 15);
        }

        [Fact]
        public void ResearchChargesItsStaticPriceAndStopsAtItsMaxLevel()
        {
            Host.Start();
            Assert.True(Host.Market.LevelUpGenerator("CAROUSEL"));
            Host.Market.AddMoneyAmount(1e6 - Host.Model.money);
            GeneratorModel carousel = Host.Model.zones["CAROUSEL"];

            Assert.True(Host.Press("research:CAROUSEL"));
            Assert.Equal((1e6 - 200, 1), (Host.Model.money, carousel.researchLevel));
            // The first research already reached level 1. This loop presses MaxResearchLevel more
            // times, so once the level reaches 5 the last press is refused. Only five prices (200,
            // 500, 1250, 3120, 7810) leave the balance.
            for (int i = 0; i < carousel.MaxResearchLevel; i++)
            {
                Assert.True(Host.Press("research:CAROUSEL"));
            }
            Assert.Equal(5, carousel.researchLevel);
            Assert.Equal(1e6 - 200 - 500 - 1250 - 3120 - 7810, Host.Model.money);
        }

        [Fact]
        public void BuiltShootingGalleryShowsAChangingScore()
        {
            Host.Start();
            Host.Market.AddMoneyAmount(1000);
            Assert.True(Host.Press("build:SHOOTING_GALLERY"));
            var scores = new System.Collections.Generic.HashSet<string>();
            for (int i = 0; i < 10; i++)
            {
                scores.Add(UnityEngine.GameObject.Find("scoreLabel").GetComponent<UnityEngine.TextMesh>().text);
                Host.Advance(3.5f);
            }

            Assert.True(scores.Count > 1);
            // Ten readings taken 3.5 s apart must show at least two different scores, and each
            // must parse as an int between 10 and 98.
            Assert.All(scores, score => Assert.InRange(int.Parse(score), 10, 98));
        }

        [Fact]
        public void APurchaseWithoutTheMoneyChangesNothing()
        {
            Host.Start();
            // The balance is set to exactly 600 before the cameras are bought, so the presses
            // below cannot be paid for.
            Host.Market.AddMoneyAmount(600 - Host.Model.money);
            Assert.True(Host.Press("parking:cameras"));
            string before = State();

            foreach (string button in new[] { "build:FERRIS_WHEEL", "hire:CAROUSEL", "research:CAROUSEL", "parking:security", "build:TOILET" })
            {
                Assert.True(Host.Press(button));
            }
            Assert.Equal(before, State());
            Host.Market.AddMoneyAmount(1e6);
            before = State();
            // Even with 1e6 more money, these two purchases must fail and leave the state as it
            // was. The cameras were already bought above.
            Assert.False(Host.Market.LevelUpGenerator("BUMPER_CARS"));
            Assert.False(Host.Market.BuyParkingCameras());
            Assert.Equal(before, State());
        }

        /// <summary>Money and every zone's purchases.</summary>
        private string State()
        {
            // The text holds the money and each zone's level, staff, research, cameras and
            // security. Two snapshots of an unchanged dictionary list the zones in the same order,
            // so the strings can be compared.
            return Host.Model.money + string.Concat(Host.Model.zones.Values.Select(z =>
                $" {z.id}:{z.level}/{z.employeesBought}/{z.researchLevel}/{z.camerasBought}/{z.securityBought}"));
        }
    }
}
