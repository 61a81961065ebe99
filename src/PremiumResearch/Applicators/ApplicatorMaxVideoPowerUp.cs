/*
 * Sets maxVideoPowerUp to level times bonus rounded down to an int; level 3 at 0.5 gives 1.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorMaxVideoPowerUp : ApplicatorBase
	{
		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			_model.maxVideoPowerUp = Mathf.FloorToInt(dynamicModel.level * staticModel.bonus_per_level);
		}
	}
}
