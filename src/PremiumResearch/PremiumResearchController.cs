/*
 * Applies the effect of each premium research the local player owns by passing it to an applicator
 * chosen by the research type in its static descriptor. Initialize must run first: it builds the
 * type-to-applicator table and has the container inject each applicator, and RefreshAll or
 * RefreshResearch called before it would hit a null table. RefreshAll walks every dynamic research
 * and sends each through RefreshResearch, which resolves the dynamic entry, then its static
 * descriptor, then the applicator, and calls Apply.
 */
using System.Collections.Generic;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.PremiumResearch.Applicators;
using Zenject;

namespace Zaltanix.IdleMarket.PremiumResearch
{
    public class PremiumResearchController
    {
        /// <summary>
        /// The named binding "localplayer" selects the player's dynamic model, and its
        /// premiumResearches dictionary is what every refresh reads.
        /// </summary>
        [Inject(Id = "localplayer")] private MarketGameDynamicModel _gameDynamicModel;
        [Inject] private MarketGameStaticModel _gameStaticModel;

        [Inject] private DiContainer _container;

        /// <summary>
        /// One applicator instance per research type, shared by every research of that type; null
        /// until Initialize runs.
        /// </summary>
        private Dictionary<PremiumResearchStaticModel.eResearchType, ApplicatorBase> _researhApplicator;

        public void Initialize()
        {
            // Each key appears once, since a repeated key in this initializer would throw
            // ArgumentException when Initialize runs. Calling Initialize again replaces the table
            // with fresh applicator instances.
            _researhApplicator =
                new Dictionary<PremiumResearchStaticModel.eResearchType, ApplicatorBase>()
                {
                    {
                        PremiumResearchStaticModel.eResearchType.FAMILY_MULT,
                        new ApplicatorFamilyMult()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.CLIENTS_SPEED,
                        new ApplicatorClientsSpeed()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.SHOP_SPEED_MULT,
                        new ApplicatorShopSpeed()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.CASHIER_SPEED_MULT,
                        new ApplicatorCashierSpeed()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.SALARY_COST_MULT,
                        new ApplicatorSalaryCost()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.CASHIER_COST_MULT,
                        new ApplicatorCashierCost()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.EVOLUTION_MULT,
                        new ApplicatorEvolutionMult()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.MAX_VIDEO_POWER_UP,
                        new ApplicatorMaxVideoPowerUp()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.VIDEO_POWER_UP,
                        new ApplicatorVideoPowerUp()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.SHOP_COST_MULT,
                        new ApplicatorShopCost()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.VIP_REWARD_BONUS_MULT,
                        new ApplicatorRewardVIP()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.GENERAL_MANAGER,
                        new ApplicatorGeneralManager()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.QUALITY_SEAL,
                        new ApplicatorQualitySeal()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.SHOP_EARNING_MULT,
                        new ApplicatorShopEarnings()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.EMPLOYEE_COST_MULT,
                        new ApplicatorEmployeeCost()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.EVOLUTION_COST_MULT,
                        new ApplicatorEvolutionCost()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.PROFITS_MULT,
                        new ApplicatorProfits()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.MONEY_VAN_MULT,
                        new ApplicatorMoneyVan()
                    },
                    {
                        PremiumResearchStaticModel.eResearchType.OFFLINE_DURATION,
                        new ApplicatorOfflineDuration()
                    }
                };

            // The applicators are created with new rather than resolved, so the container must
            // fill their [Inject] members here before any Apply call uses them.
            foreach (var researchApplicator in _researhApplicator.Values)
            {
                _container.Inject(researchApplicator);
            }
        }

        public void RefreshAll()
        {
            // Passes each entry's templateId, which RefreshResearch then uses as the key into
            // premiumResearches.
            foreach (var dynamicResearch in _gameDynamicModel.premiumResearches.Values)
            {
                RefreshResearch(dynamicResearch.templateId);
            }
        }

        public void RefreshResearch(string dynamicId)
        {
            // A missing id only logs an error: nothing is applied and no exception escapes.
            if (_gameDynamicModel.premiumResearches.ContainsKey(dynamicId))
            {
                var research = _gameDynamicModel.premiumResearches[dynamicId];
                // The dynamic entry's templateId, not the lookup key, selects the static
                // descriptor, and the descriptor's type chooses the applicator.
                var researchDescriptor = _gameStaticModel.GetResearch(research.templateId);
                
                if (_researhApplicator.TryGetValue(researchDescriptor.type, out var applicator))
                {
                    applicator.Apply(research, researchDescriptor);
                }
                else
                {
                    // A type with no table entry is logged and skipped, so adding a research type
                    // needs a matching applicator in Initialize.
                    UnityEngine.Debug.LogError("Applicator not found for dynamic research " + dynamicId +
                                               " with type " + researchDescriptor.type);
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Research with id " + dynamicId +
                                           " not found in dynamic data");
            }
        }
    }
}
