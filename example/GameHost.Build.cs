using System.Collections.Generic;
using UnityEngine;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.UI.SellingPoint;

namespace IdleMarket.Example
{
    public partial class GameHost
    {
        /// <summary>
        /// Each zone's build/level-up button (a checkout's level is its hired cashiers), a shop's
        /// hire, research and products buttons, and the parking's cameras and security buttons,
        /// wired to MarketSystem's handlers.
        /// </summary>
        partial void WireBuildButtons()
        {
            SellingPointProductListDisplayer products = AddProductList();
            foreach (GeneratorStaticModel zone in Container.Resolve<MarketGameStaticModel>().Generators)
            {
                string id = zone.id;
                AddButton("build:" + id, () => Market.LevelUpGenerator(id));
                if (zone.type == "shop")
                {
                    AddButton("hire:" + id, () => Market.BuyEmployeeToGenerator(id));
                    AddButton("research:" + id, () => Market.LevelUpResearch(id));
                    AddButton("products:" + id, () => products.Show(Market.FindModel(id)));
                }
            }
            AddButton("parking:cameras", () => Market.BuyParkingCameras());
            AddButton("parking:security", () => Market.BuyParkingSecurity());
        }

        /// <summary>The shop menu's product list: one container holding one product node.</summary>
        private SellingPointProductListDisplayer AddProductList()
        {
            var builder = new SceneBuilder(false);
            GameObject list = builder.NewObject("ProductList", _handlers);
            GameObject container = builder.NewObject("products", list.transform);
            builder.NewObject("product", container.transform).AddComponent<SellingPointProductListNode>();
            var displayer = list.AddComponent<SellingPointProductListDisplayer>();
            Link(displayer, "_productsContainer", new List<Transform> { container.transform });
            builder.FillAll(list);
            Container.InjectGameObject(list);
            displayer.Initialize();
            return displayer;
        }
    }
}
