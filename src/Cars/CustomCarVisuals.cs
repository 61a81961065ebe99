using UnityEngine;

namespace Zaltanix.IdleMarket.Cars
{
    /// <summary>
    /// Placed in a decoration scene to give its cars their own look.
    /// </summary>
    public class CustomCarVisuals : MonoBehaviour
    {
        [SerializeField] private CarSystem.Visuals _carVisuals = new CarSystem.Visuals();

        public CarSystem.Visuals CarVisuals => _carVisuals;
    }
}
