/*
 * Base for the gacha PlayMaker actions, which reach GachaAnimationController through Controller
 * after Initialize sets it.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Gacha
{
    [ActionCategory("Zaltanix/Gacha")]
    public abstract class GachaAction : FsmStateAction
    {
        public GachaAnimationController Controller { get; private set; }

        public void Initialize(GachaAnimationController controller)
        {
            Controller = controller;
        }
    }
}
