/*
 * Plain data holder for one generator's saved state: identifiers, level and upgrade counts,
 * multipliers and per-employee timers.
 */
namespace Zaltanix.IdleMarket.Saves
{
    public class GeneratorSaveModel
    {
        public string id;
        public string templateId;
        
        public int level;
        public int productIndex;
        
        public int maxPeopleInQueue = 4;
        public int employeesBought;
        public int employeesGifted;

        public int camerasBought;
        public int securityBought;
        public int researchLevel;

        /// <summary>
        /// Multipliers start at 1, the multiplicative identity, rather than at 0.
        /// </summary>
        public double speedMultiplier = 1;
        public double costMultiplier = 1;
        public double productionMultiplier = 1;
        
        public float[] employeesTimeLeft;
    }
}
