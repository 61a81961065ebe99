/*
 * Stores 1 minus level times bonus as the shop's speed multiplier, then refreshes that zone's
 * visuals if a market system was injected.
 */
using Zaltanix.IdleMarket.Market;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorShopSpeed : ApplicatorBase
	{
		[Inject]
		private MarketSystem _marketSystem;

		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			double speedMultiplier = 1f - dynamicModel.level * staticModel.bonus_per_level;
			// Level 10 at 0.1 gives 0, which is logged and not stored.
			if (speedMultiplier <= 0.0)
			{
				Debug.LogError("Setting shop speed below 0, this is an error");
			}
			else
			{
				_model.shopSpeedMultiplier[staticModel.shop] = speedMultiplier;
				if (_marketSystem != null)
				{
					_marketSystem.RefreshZoneVisuals(staticModel.shop);
				}
			}
		}
	}
}
