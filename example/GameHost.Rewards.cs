using UnityEngine;
using Zaltanix.IdleMarket.UI;
using Zaltanix.IdleMarket.Utils.Animations.StateMachineBehaviours;
using Zaltanix.IdleMarket.VIP;

namespace IdleMarket.Example
{
    /// <summary>
    /// The video rewards: the header's power-up video, the three booster buttons opening their
    /// video popups, and the helicopter's fly-in state reporting its end.
    /// </summary>
    public partial class GameHost
    {
        partial void WireRewardButtons()
        {
            // The editor puts a FinishReporter on the helicopter's animator states.
            Resources.Load<VIPHelicopter>("Pool/VIPHelicopter").GetComponentInChildren<Animator>(true)
                .stateBehaviours.Add(ScriptableObject.CreateInstance<FinishReporter>());

            PopupsSystem popups = Container.Resolve<UISystem>().Popups;
            AddButton("video:powerup", Gameplay.WatchVideoForPowerUp);
            AddButton("booster:Bus", () => popups.ShowWatchVideoForBusBoosterPopup());
            AddButton("booster:Shops", () => popups.ShowWatchVideoForShopsBoosterPopup());
            AddButton("booster:Checkouts", () => popups.ShowWatchVideoForCheckoutsBoosterPopup());
        }
    }
}
