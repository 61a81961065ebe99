/*
 * Each class is a PlayMaker state action that forwards one step of the gacha reveal to the shared
 * GachaAnimationController and then ends its state. Query actions fire a Yes or No event so the
 * state machine can branch. The show and hide actions for the prize menu and money data take a
 * duration. When waitForAnimation is set they hand Finish to the controller as a callback, so the
 * state ends only when the controller calls it; otherwise they finish at once.
 */
using HutongGames.PlayMaker;

namespace Zaltanix.IdleMarket.Gacha
{

	public class FinishGachaLastPrizeAnimation : GachaAction
	{
		public override void OnEnter()
		{
			Controller.OnPlayMakerLastPrizeFinished();
			Finish();
		}
	}

	public class FinishGachaAnimation : GachaAction
	{
		public override void OnEnter()
		{
			Controller.OnPlayMakerFinished();
			Finish();
		}
	}

	public class HasPrize : GachaAction
	{
		public FsmInt index;

		public override void OnEnter()
		{
			// index picks the prize slot to ask about; the event name sent here is what the graph
			// branches on.
			if(Controller.HasPrize(index.Value))
			{
				Fsm.Event("Yes");
			}
			else
			{
				Fsm.Event("No");
			}

			Finish();
		}
	}

	public class HasMoneyFromTokens : GachaAction
	{
		public override void OnEnter()
		{
			// Only a positive amount counts; zero or a negative value sends No.
			if (Controller.MoneyFromTokens > 0)
			{
				Fsm.Event("Yes");
			}
			else
			{
				Fsm.Event("No");
			}

			Finish();
		}
	}

	public class ShowPrize : GachaAction
	{
		public FsmInt index;

		public override void OnEnter()
		{
			// The machine kind is fixed to Regular for this action; only index comes from the
			// graph.
			Controller.ShowPrize(index.Value, EGachaMachine.Regular);
			Finish();
		}
	}

	public class HidePrize : GachaAction
	{
		public override void OnEnter()
		{
			Controller.HidePrize();
			Finish();
		}
	}

	public class ShowPrizeMenu : GachaAction
	{
		public FsmInt index;
		public FsmFloat duration;
		public FsmBool waitForAnimation;

		public override void OnEnter()
		{
			if(waitForAnimation.Value)
			{
				// Finish is passed as the completion callback, so the state stays active until the
				// controller invokes it.
				Controller.ShowMenu(index.Value, duration.Value, Finish);
			}
			else
			{
				Controller.ShowMenu(index.Value, duration.Value);
				Finish();
			}
		}
	}

	public class HidePrizeMenu : GachaAction
	{
		public FsmFloat duration;
		public FsmBool waitForAnimation;

		public override void OnEnter()
		{
			if(waitForAnimation.Value)
			{
				Controller.HideMenu(duration.Value, Finish);
			}
			else
			{
				Controller.HideMenu(duration.Value);
				Finish();
			}
		}
	}

	public class FinishPrizeMenuSequence : GachaAction
	{
		public override void OnEnter()
		{
			Controller.FinishMenuSequenceInstantly();
			Finish();
		}
	}

	public class FinishMoneyFromTokensInstantly : GachaAction
	{
		public override void OnEnter()
		{
			Controller.FinishMoneySequenceInstantly();
			Finish();
		}
	}

	public class ShowMoneyData : GachaAction
	{
		public FsmFloat duration;
		public FsmBool waitForAnimation;

		public override void OnEnter()
		{
			if(waitForAnimation.Value)
			{
				Controller.ShowMoneyData(duration.Value, Finish);
			}
			else
			{
				Controller.ShowMoneyData(duration.Value);
				Finish();
			}
		}
	}

	public class HideMoneyData : GachaAction
	{
		public FsmFloat duration;
		public FsmBool waitForAnimation;

		public override void OnEnter()
		{
			if(waitForAnimation.Value)
			{
				Controller.HideMoneyData(duration.Value, Finish);
			}
			else
			{
				Controller.HideMoneyData(duration.Value);
				Finish();
			}
		}
	}


}
