/*
 * Sets the cashier speed multiplier to 1 plus level times per-level bonus; level 2 at 0.1 gives
 * 1.2.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorCashierSpeed : ApplicatorBase
	{
		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			_model.cashierSpeedMutliplier = 1f + dynamicModel.level * staticModel.bonus_per_level;
		}
	}
}
