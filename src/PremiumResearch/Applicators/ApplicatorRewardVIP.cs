/*
 * Sets the VIP reward multiplier to 1 plus level times per-level bonus; level 2 at 0.5 gives 2.
 */
namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorRewardVIP : ApplicatorBase
	{
		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			_model.rewardVipMultiplier = 1f + dynamicModel.level * staticModel.bonus_per_level;
		}
	}
}
