using UnityEngine;

namespace Zaltanix.IdleMarket.UI
{
    /// <summary>
    /// Countdown display of the market scene; MarketSystem hides it when the market starts.
    /// </summary>
    public class Timer : MonoBehaviour
    {
    }
}
