/*
 * Sets offlineMultiplier to 1 plus level times per-level bonus, so level 4 at 0.25 doubles it to
 * 2.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorOfflineDuration : ApplicatorBase
	{
		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			_model.offlineMultiplier = 1f + dynamicModel.level * staticModel.bonus_per_level;
		}
	}
}
