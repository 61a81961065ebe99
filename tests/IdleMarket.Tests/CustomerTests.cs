/*
 * Drives a started game through its host with simulated time and checks what happens to customers.
 * It covers a car's passengers paying, riding and leaving, a built toilet adding to a rider's
 * value, a full checkout turning a customer away unless boosted, and FSM actions switching car
 * spawning. Each test starts the host and then steps time with Host.Advance in fixed slices. Where
 * it waits for something, it polls with an iteration cap, so a stuck game ends the loop and fails
 * the assertions. Game state is read through message-bus events and the host's model.
 */
using System.Linq;
using HutongGames.PlayMaker;
using Xunit;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.People;
using Zaltanix.IdleMarket.Quests;
using Zaltanix.Messaging;

namespace IdleMarket.Tests
{
    public class CustomerTests : GameTest
    {
        [Fact]
        public void CarBringsCustomersWhoPayAtTheCheckoutAndTheShopAndLeave()
        {
            Host.Start();
            // Levels up the carousel so passengers have a zone to visit; the assertion stops the
            // test at once if the call reports failure.
            Assert.True(Host.Market.LevelUpGenerator("CAROUSEL"));
            double money = Host.Model.money;
            PeopleController first = null;
            CarController car = null;
            // The ?? keeps only the first spawn event's passenger and car, so the rest of the test
            // follows that one car even when later cars arrive.
            Host.Container.Resolve<IMessageBus>().Subscribe<PeopleSpawnedFromCarEvent>(e =>
            {
                first = first ?? e.People;
                car = car ?? e.Car;
            });

            // Runs at most 60 steps of 10 seconds (600 simulated seconds). It stops once a
            // passenger exists and that car's Model has been cleared, which the asserts read as
            // the car having left. car is dereferenced only after first is set, since both are
            // assigned in the same handler.
            for (int i = 0; i < 60 && (first == null || car.Model != null); i++)
            {
                Host.Advance(10f);
            }

            // The car's first passenger paid the checkout ticket, rode the carousel, walked back
            // and drove away.
            Assert.NotNull(first);
            Assert.Null(car.Model);
            // The passenger has no controller left in the people system, so it has left the
            // market.
            Assert.Null(Host.Market.PeopleSystem.GetControllerFor(first.GetId()));
            // One zone visited, since the carousel is the only built zone.
            Assert.Equal(1, first.GetZonesVisited());
            Assert.True(first.GetValue() > 0);
            // The attended statistic is keyed per zone; >= 1 allows other passengers to have been
            // counted too.
            Assert.True(Host.Market.GetStatistic(QuestConstants.GetAttendedCustomerStatistic("CAROUSEL")) >= 1);
            Assert.True(Host.Model.customersServed >= 1);
            Assert.True(Host.Model.money > money);
        }

        [Fact]
        public void BuiltToiletTakesRidersAndAddsItsProductionToTheirValue()
        {
            Host.Start();
            // 1000 money pays for the two builds pressed below.
            Host.Market.AddMoneyAmount(1000);
            Assert.True(Host.Press("build:CAROUSEL"));
            Assert.True(Host.Press("build:TOILET"));
            var toilet = Host.Model.zones["TOILET"];
            PeopleController customer = null;
            // Polls once per simulated second, up to 600 times; FirstOrDefault gives null on an
            // empty queue, so the loop goes on until someone queues.
            for (int i = 0; i < 600 && customer == null; i++)
            {
                Host.Advance(1f);
                customer = toilet.peopleQueue.FirstOrDefault();
            }

            Assert.NotNull(customer);
            double value = customer.GetValue();
            // Waits in half-second steps, 60 seconds at most, for the value to change. It then
            // expects exactly one toilet production added, e.g. value 10 and production 3 give 13.
            for (int i = 0; i < 120 && customer.GetValue() == value; i++)
            {
                Host.Advance(0.5f);
            }
            Assert.Equal(value + toilet.GetCurrentProduction(), customer.GetValue());
        }

        [Fact]
        public void CustomerNoCheckoutTakesLeavesAngryUnlessCheckoutsAreBoosted()
        {
            Host.Start();
            var checkout = (CheckoutController)Host.Market.FindController("SECURITY1");
            PeopleSystem people = Host.Market.PeopleSystem;
            // Fills the checkout up to its generator's MaxQueue so that the next customer finds no
            // place.
            for (int i = 0; i < Host.Market.GetGeneratorModel("SECURITY1").MaxQueue; i++)
            {
                checkout.Place(people.CreateNormalClient());
            }

            PeopleController late = people.CreateNormalClient();
            Host.Market.AddToCheckoutQueue(late.GetId());
            Host.Advance(0.01f);
            // A tiny step is enough for the request to be handled: the late customer heads back to
            // the parking and is not kept in the market's checkout queue.
            Assert.Equal(PeopleModel.eStatus.WAY_TO_PARKING, late.GetModel().status);
            Assert.DoesNotContain(late.GetId(), Host.Model.queueCheckout);

            // While the checkouts are boosted the customer waits in the market's checkout queue.
            checkout.StartBoost();
            PeopleController waiting = people.CreateNormalClient();
            Host.Market.AddToCheckoutQueue(waiting.GetId());
            Host.Advance(0.01f);
            Assert.Contains(waiting.GetId(), Host.Model.queueCheckout);
            Assert.NotEqual(PeopleModel.eStatus.WAY_TO_PARKING, waiting.GetModel().status);
        }

        [Fact]
        public void PlayMakerActionsSwitchCarSpawning()
        {
            Host.Start();
            // Both actions are injected before becoming FSM states, and the Resume transition
            // moves the FSM from Off to On.
            var disable = new DisableCarSpawning();
            var enable = new EnableCarSpawning();
            Host.Container.Inject(disable);
            Host.Container.Inject(enable);
            var fsm = new UnityEngine.GameObject("carSpawning").AddComponent<PlayMakerFSM>();
            fsm.Fsm.AddState("Off", disable);
            fsm.Fsm.AddState("On", enable);
            fsm.Fsm.AddTransition("Off", "Resume", "On");

            // Two simulated minutes with spawning off must leave no car view in the scene.
            Host.Advance(120f);
            Assert.False(Host.Market.IsCarSpawnEnabled);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<CarView>());

            fsm.SendEvent("Resume");
            Host.Advance(60f);
            Assert.True(Host.Market.IsCarSpawnEnabled);
            Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<CarView>());
        }
    }
}
