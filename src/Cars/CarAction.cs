/*
 * PlayMaker state actions that, on entering their state, switch car spawning on or off in the
 * injected market system and call Finish at once, so the FSM goes on without waiting.
 */
using HutongGames.PlayMaker;
using Zenject;
using Zaltanix.Messaging;
using Zaltanix.IdleMarket.Market;

namespace Zaltanix.IdleMarket.Cars
{
	[ActionCategory("Zaltanix/Car")]
	public abstract class CarAction : FsmStateAction
	{
		[Inject]
		protected MarketSystem MarketSystem { get; private set; }
		[Inject]
		protected CarSystem CarSystem { get; private set; }
	}

	public class EnableCarSpawning : CarAction
	{
		public override void OnEnter()
		{
			MarketSystem.EnableCarSpawn();
			
			Finish();
		}
	}

	public class DisableCarSpawning : CarAction
	{
		public override void OnEnter()
		{
			MarketSystem.DisableCarSpawn();
			
			Finish();
		}
	}
}
