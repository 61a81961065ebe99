using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.GeneralManager;
using Zaltanix.IdleMarket.UI.Popups;

namespace IdleMarket.Example
{
    public partial class GameHost
    {
        /// <summary>
        /// The main menu's general manager button ("menu:generalmanager") and the menu's buy button
        /// ("generalmanager:buy"); in the shop each gem pack's buy button ("shop:SKU"). The scene
        /// holds the popups hidden (the waiting one without a close button), tags the game camera
        /// as the main camera, and the shooting gallery's visuals hold their changing score.
        /// </summary>
        partial void WireShopButtons()
        {
            UISystem ui = Container.Resolve<UISystem>();
            var generalManager = Object.FindObjectOfType<GeneralManagerMenu>();
            generalManager.InAppSKU = "general_manager";
            AddButton("menu:generalmanager", () => ui.ShowMenu(generalManager));
            Rename(generalManager.GetComponentsInChildren<Button>(true), "buyButton", "generalmanager:buy");

            Button[] shopButtons = ui.GetComponentInChildren<ShopMenu>(true).GetComponentsInChildren<Button>(true);
            var packs = Container.Resolve<MarketGameStaticModel>().InApps.Where(inApp => inApp.GetResourceType() == "gems").ToList();
            for (int i = 0; i < packs.Count; i++)
            {
                Rename(shopButtons, "inAppButtons" + i, "shop:" + packs[i].sku);
            }

            // The waiting popup has no close button; the background dims to 60 %.
            var waiting = Object.FindObjectOfType<WaitingServerResponsePopup>();
            Object.DestroyImmediate(waiting.GetComponentsInChildren<Button>(true).First(b => b.name == "closeButton").gameObject);
            Link(ui.Popups, "_backgroundOpacity", 0.6f);
            foreach (MarketPopup popup in Object.FindObjectsOfType<MarketPopup>())
            {
                popup.gameObject.SetActive(false);
            }
            GameObject.Find("gameCamera").tag = "MainCamera";

            // The shooting gallery's built levels show a changing score.
            for (int i = 1; Resources.Load<GameObject>("ThemePark/shooting_gallery_" + i) is GameObject level; i++)
            {
                GameObject label = Engine.CreatePrefab("scoreLabel", level.transform);
                label.AddComponent<TextMesh>();
                label.AddComponent<ChangeShootingLabel>();
            }
        }
    }
}
