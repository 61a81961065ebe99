using UnityEngine;
using UnityEngine.UI;
using Zaltanix.IdleMarket.Evolution;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.UI.Evolution;
using Zaltanix.IdleMarket.Utils;

namespace IdleMarket.Example
{
    public partial class GameHost
    {
        /// <summary>
        /// The main menu's evolution button opens the evolution menu ("evolution:back" closes it);
        /// each row's buy button ("evolution:buy", only the next stage's is shown) calls its
        /// widget's OnEvolutionButtonClick, as the scene wires them. The cutscene's world camera
        /// holds the player's pan and zoom controllers, and its evolution prefab plays a clip.
        /// </summary>
        partial void WireEvolutionButtons()
        {
            UISystem ui = Container.Resolve<UISystem>();
            AddButton("menu:evolution", () => ui.ShowMenu(ui.GetEvolutionMenu()));
            ui.GetEvolutionMenu().transform.Find("backButton").name = "evolution:back";
            foreach (EvolutionWidget widget in ui.GetEvolutionMenu().GetComponentsInChildren<EvolutionWidget>(true))
            {
                foreach (Button button in widget.GetComponentsInChildren<Button>(true))
                {
                    if (button.name == "buyButton")
                    {
                        button.name = "evolution:buy";
                        button.onClick.AddListener(widget.OnEvolutionButtonClick);
                    }
                }
            }

            var cutscene = Object.FindObjectOfType<EvolutionAnimationController>();
            GameObject camera = cutscene.transform.Find("normalCamera").gameObject;
            camera.AddComponent<CameraMovementController>();
            camera.AddComponent<CameraZoomController>();
            cutscene.transform.Find("evolutionPrefab").GetComponent<Animation>().clip = new AnimationClip { name = "evolution", length = 6f };
        }
    }
}
