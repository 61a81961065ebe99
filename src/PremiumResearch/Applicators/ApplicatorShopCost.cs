/*
 * Stores 1 minus level times bonus as the cost multiplier under the research's shop key, adding or
 * overwriting that entry.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorShopCost : ApplicatorBase
	{
		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			_model.shopCostMultiplier[staticModel.shop] = 1f - dynamicModel.level * staticModel.bonus_per_level;
		}
	}
}
