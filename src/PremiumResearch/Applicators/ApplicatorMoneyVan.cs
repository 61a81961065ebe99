/*
 * Sets the money van multiplier to 1 plus level times per-level bonus; level 1 at 0.25 gives 1.25.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorMoneyVan : ApplicatorBase
	{
		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			_model.moneyVanMultiplier = 1f + dynamicModel.level * staticModel.bonus_per_level;
		}
	}
}
