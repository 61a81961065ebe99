using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;
using Zaltanix.IdleMarket.Gacha;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Widgets;

namespace IdleMarket.Example
{
    public partial class GameHost
    {
        /// <summary>
        /// The main menu's shop ("menu:shop") and collection ("menu:collection") buttons; in the
        /// collection each research card ("card:RESEARCH_ID"); in the shop each spin's button
        /// ("gacha:SPIN_ID"), the spin panel's purchase ("gacha:buy") and close ("gacha:close")
        /// buttons, and the prize screen's background ("gacha:tap"). Also the gacha machines' and
        /// figures' prefabs, and the opening animation's PlayMaker FSM.
        /// </summary>
        partial void WireGachaButtons()
        {
            UISystem ui = Container.Resolve<UISystem>();
            var staticModel = Container.Resolve<MarketGameStaticModel>();
            AddButton("menu:shop", ui.ShowShopMenu);

            // The collection's cards' buttons become "card:RESEARCH_ID" once the menu has made them.
            CollectionMenu collection = ui.GetComponentInChildren<CollectionMenu>(true);
            AddButton("menu:collection", () =>
            {
                ui.ShowMenu(collection);
                foreach (EpicResearchWidget card in collection.GetComponentsInChildren<EpicResearchWidget>(true))
                {
                    Rename(card.GetComponentsInChildren<Button>(true), "openButton", "card:" + card.name);
                }
            });

            ShopMenu shop = ui.GetComponentInChildren<ShopMenu>(true);
            Button[] shopButtons = shop.GetComponentsInChildren<Button>(true);
            for (int i = 0; i < staticModel.GachaSpins.Count; i++)
            {
                Rename(shopButtons, "gachaButtons" + i, "gacha:" + staticModel.GachaSpins[i].id);
            }
            Rename(shopButtons, "purchaseButton", "gacha:buy");
            Rename(shopButtons, "backgroundButton", "gacha:close");

            var opening = Object.FindObjectOfType<GachaOpeningMenu>();
            Rename(opening.GetComponentsInChildren<Button>(true), "backgroundButton", "gacha:tap");
            opening.gameObject.SetActive(false);

            var builder = new SceneBuilder(true);
            foreach (string machine in new[] { "gacha_machine", "gacha_machine_vip", "gacha_machine_legendary" })
            {
                Register(builder, "ThemePark/Machines/" + machine);
            }
            foreach (PremiumResearchStaticModel research in staticModel.Researches)
            {
                Register(builder, "ThemePark/Figures3D/" + research.id.ToLower(), typeof(MeshRenderer));
            }

            // The FSM's object starts inactive: GachaAnimationController.Play switches it on.
            PlayMakerFSM playMaker = Object.FindObjectOfType<GachaAnimationController>().GetComponentInChildren<PlayMakerFSM>(true);
            playMaker.gameObject.SetActive(false);
            BuildGachaFsm(playMaker.Fsm);
        }

        private static void Rename(Button[] buttons, string from, string to)
        {
            foreach (Button button in buttons.Where(b => b.name == from))
            {
                button.name = to;
            }
        }

        /// <summary>
        /// For each prize: show the figure and its menu (a tap skips the fill), then the money paid
        /// for leftover tokens if any (a tap skips it), then wait for a tap to hide it and move to
        /// the next prize; after the last, finish.
        /// </summary>
        private static void BuildGachaFsm(Fsm fsm)
        {
            FsmInt index = fsm.AddFsmInt("PrizeIndex");
            fsm.AddState("Check", new HasPrize { index = index });
            fsm.AddState("Prize", new ShowPrize { index = index },
                new ShowPrizeMenu { index = index, duration = 0.2f, waitForAnimation = true });
            fsm.AddState("SkipMenu", new FinishPrizeMenuSequence());
            fsm.AddState("Money", new HasMoneyFromTokens());
            fsm.AddState("ShowMoney", new ShowMoneyData { duration = 0.5f, waitForAnimation = true });
            fsm.AddState("SkipMoney", new FinishMoneyFromTokensInstantly());
            fsm.AddState("Wait");
            fsm.AddState("Next", new HidePrizeMenu { duration = 0.2f, waitForAnimation = true }, new HidePrize(),
                new IntAdd { intVariable = index, add = 1 });
            fsm.AddState("Finish", new FinishGachaLastPrizeAnimation(), new FinishGachaAnimation());

            fsm.AddTransition("Check", "Yes", "Prize");
            fsm.AddTransition("Check", "No", "Finish");
            fsm.AddTransition("Prize", Fsm.FinishedEvent, "Money");
            fsm.AddTransition("Prize", "Tap", "SkipMenu");
            fsm.AddTransition("SkipMenu", Fsm.FinishedEvent, "Money");
            fsm.AddTransition("Money", "Yes", "ShowMoney");
            fsm.AddTransition("Money", "No", "Wait");
            fsm.AddTransition("ShowMoney", Fsm.FinishedEvent, "Wait");
            fsm.AddTransition("ShowMoney", "Tap", "SkipMoney");
            fsm.AddTransition("SkipMoney", Fsm.FinishedEvent, "Wait");
            fsm.AddTransition("Wait", "Tap", "Next");
            fsm.AddTransition("Next", Fsm.FinishedEvent, "Check");
        }
    }
}
