namespace Zaltanix.IdleMarket.Generators
{
    /// <summary>
    /// Saved state of one hired employee of a shop.
    /// </summary>
    public class EmployeeModel
    {
        /// <summary>
        /// Seconds left of the ride this employee runs. The shop counts it down while playing and
        /// the offline simulation advances it too, so it can go below zero while idle.
        /// </summary>
        public float timeToEndProduction;
    }
}
