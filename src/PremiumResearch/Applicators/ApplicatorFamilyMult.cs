/*
 * Sets probailityTwoPeopleInside to bonus times level with no base of 1, so level 3 at 0.1 gives
 * 0.3.
 */
namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorFamilyMult : ApplicatorBase
	{
		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			_model.probailityTwoPeopleInside = staticModel.bonus_per_level * dynamicModel.level;
		}
	}
}
