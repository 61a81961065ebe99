/*
 * Sets salaryReduction, a factor starting at 1, to 1 minus level times bonus; level 1 at 0.1 gives
 * 0.9.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorSalaryCost : ApplicatorBase
	{
		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			_model.salaryReduction = 1f - dynamicModel.level * staticModel.bonus_per_level;
		}
	}
}
