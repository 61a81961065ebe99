using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Buttons
{
    /// <summary>
    /// The game's button: a UI Button (onClick, interactable) that the game's buttons derive from.
    /// </summary>
    public class MarketButton : Button
    {
    }
}
