/*
 * Sets the profits multiplier to 1 plus level times per-level bonus; level 10 at 0.1 gives 2.
 */
namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorProfits : ApplicatorBase
	{
		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			_model.profitsMultiplier = 1f + dynamicModel.level * staticModel.bonus_per_level;
		}
	}
}
