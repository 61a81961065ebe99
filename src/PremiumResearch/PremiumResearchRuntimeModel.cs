/*
 * Holds the current effect of each premium research as plain fields that the applicators
 * overwrite; the numeric defaults match what those applicators produce at level 0. Per-shop values
 * live in dictionaries keyed by shop string and are read through the getters below.
 */
using System.Collections.Generic;

namespace Zaltanix.IdleMarket.PremiumResearch
{
	public class PremiumResearchRuntimeModel
	{
		public float probailityTwoPeopleInside = 0f;

		/// <summary>
		/// Only shops with an applied research have entries here; every other shop falls back to 1
		/// through the getters.
		/// </summary>
		internal Dictionary<string, double> shopCostMultiplier = new Dictionary<string, double>();

		internal Dictionary<string, double> shopSpeedMultiplier = new Dictionary<string, double>();

		internal Dictionary<string, double> shopEarningsMultiplier = new Dictionary<string, double>();

		public float peopleSpeedMultiplier = 1f;

		public float cashierSpeedMutliplier = 1f;

		public float cashierCostMultiplier = 1f;

		public float salaryReduction = 1f;

		public float employeeCostMultiplier = 1f;

		public float evolutionMultiplier = 1f;

		public float evolutionCostMultiplier = 1f;

		public float rewardVipMultiplier = 1f;

		public float profitsMultiplier = 1f;

		public float moneyVanMultiplier = 1f;

		public int maxVideoPowerUp = 0;

		public int videoPowerUp = 0;

		public float offlineMultiplier = 1f;

		public bool generalManagerAvaiable = false;

		public bool qualitySeal = false;

		public double GetCostMultiplier(string shop)
		{
			double value;
			// A missing shop key yields the neutral factor 1.0 instead of throwing.
			return (this.shopCostMultiplier.TryGetValue(shop, out value)) ? value : 1.0;
		}

		public double GetSpeedMultiplier(string shop)
		{
			double value;
			return (this.shopSpeedMultiplier.TryGetValue(shop, out value)) ? value : 1.0;
		}

		public double GetEarningsMultiplier(string shop)
		{
			double value;
			return (this.shopEarningsMultiplier.TryGetValue(shop, out value)) ? value : 1.0;
		}
	}
}
