/*
 * Lowers the evolution cost multiplier to 1 minus level times per-level bonus; level 2 at 0.1
 * gives 0.8.
 */
namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public class ApplicatorEvolutionCost : ApplicatorBase
	{
		public override void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel)
		{
			_model.evolutionCostMultiplier = 1f - dynamicModel.level * staticModel.bonus_per_level;
		}
	}
}
