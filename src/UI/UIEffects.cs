using UnityEngine;
using Zaltanix.IdleMarket.Market;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    /// <summary>
    /// Reward effects over the UI: explosions, and the rewards that fly to the header counters.
    /// </summary>
    public class UIEffects : MonoBehaviour
    {
        [SerializeField] private ParticleSystem _gemsExplosion;
        [SerializeField] private ParticleSystem _moneyExplosion;

        [Inject] private MarketSystem _marketSystem;

        public void ShowGemsExplosion()
        {
            _gemsExplosion.Play();
        }

        public void ShowMoneyExplosion()
        {
            _moneyExplosion.Play();
        }

        /// <summary>
        /// Gems are credited by the server (its reply refreshes the player's account), so this only
        /// shows them arriving; origin is where they start on screen.
        /// </summary>
        public void AddGemsAnimated(int amount, Vector3 origin)
        {
            Debug.Log("#Effects# +" + amount + " gems");
        }

        /// <summary>
        /// Money is the market's own: it is credited here, when the coins start flying from origin.
        /// </summary>
        public void AddMoneyAnimated(double amount, Vector3 origin)
        {
            _marketSystem.AddMoneyAmount(amount);
        }
    }
}
