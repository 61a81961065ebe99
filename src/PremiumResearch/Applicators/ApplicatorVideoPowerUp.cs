using UnityEngine;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorVideoPowerUp : ApplicatorBase
	{
		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			// Floored to a whole count: level 5 at 0.3 gives 1.5, stored as 1.
			_model.videoPowerUp = Mathf.FloorToInt(dynamicModel.level * staticModel.bonus_per_level);
		}
	}
}
