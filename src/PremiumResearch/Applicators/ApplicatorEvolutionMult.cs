/*
 * Raises the evolution multiplier to 1 plus level times per-level bonus; level 5 at 0.2 gives 2.
 */
namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorEvolutionMult : ApplicatorBase
	{
		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			_model.evolutionMultiplier = 1f + dynamicModel.level * staticModel.bonus_per_level;
		}
	}
}
