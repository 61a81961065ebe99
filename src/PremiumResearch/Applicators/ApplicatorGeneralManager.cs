/*
 * Sets the general manager flag true on every Apply call, ignoring both level and bonus.
 */
namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorGeneralManager : ApplicatorBase
	{
		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			_model.generalManagerAvaiable = true;
		}
	}
}
