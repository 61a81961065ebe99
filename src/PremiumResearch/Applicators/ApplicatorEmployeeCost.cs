/*
 * Sets the employee cost multiplier to 1 minus level times per-level bonus; level 4 at 0.05 gives
 * 0.8.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorEmployeeCost : ApplicatorBase
	{
		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			_model.employeeCostMultiplier = 1f - dynamicModel.level * staticModel.bonus_per_level;
		}
	}
}
