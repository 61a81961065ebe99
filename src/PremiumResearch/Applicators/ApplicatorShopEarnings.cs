/*
 * Stores 1 plus level times bonus as the earnings multiplier for the research's shop, then
 * refreshes that shop zone's visuals when a market system was injected.
 */
using Zaltanix.IdleMarket.Market;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorShopEarnings : ApplicatorBase
	{
		[Inject]
		private MarketSystem _marketSystem;

		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			double earningsMultiplier = 1f + dynamicModel.level * staticModel.bonus_per_level;
			// A result at or below zero is only logged; the previous entry stays.
			if (earningsMultiplier <= 0.0)
			{
				Debug.LogError("Setting shop earnings below 0, this is an error");
			}
			else
			{
				_model.shopEarningsMultiplier[staticModel.shop] = earningsMultiplier;
				if (_marketSystem != null)
				{
					_marketSystem.RefreshZoneVisuals(staticModel.shop);
				}
			}
		}
	}
}
