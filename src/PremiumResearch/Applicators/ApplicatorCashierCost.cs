/*
 * Sets the cashier cost multiplier to 1 minus level times per-level bonus; level 3 at 0.05 gives
 * 0.85.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorCashierCost : ApplicatorBase
	{
		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			_model.cashierCostMultiplier = 1f - dynamicModel.level * staticModel.bonus_per_level;
		}
	}
}
