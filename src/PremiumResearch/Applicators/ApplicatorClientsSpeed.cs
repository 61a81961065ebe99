/*
 * Sets the people speed multiplier to 1 plus level times per-level bonus, so level 0 leaves it at
 * 1.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorClientsSpeed : ApplicatorBase
	{
		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			_model.peopleSpeedMultiplier = 1f + dynamicModel.level * staticModel.bonus_per_level;
		}
	}
}
