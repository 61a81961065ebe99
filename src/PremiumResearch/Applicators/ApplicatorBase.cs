/*
 * Base for research effects; each subclass's Apply writes into the Zenject-injected shared runtime
 * model.
 */
using Zenject;

namespace Zaltanix.IdleMarket.PremiumResearch.Applicators
{
	public abstract class ApplicatorBase
	{
		[Inject]
		protected PremiumResearchRuntimeModel _model;

		public abstract void Apply(PremiumResearchDynamicModel dynamicModel, PremiumResearchStaticModel staticModel);
	}
}
