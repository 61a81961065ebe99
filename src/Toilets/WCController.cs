using Zaltanix.IdleMarket.People;

namespace Zaltanix.IdleMarket.Toilets
{
    /// <summary>
    /// One WC of a toilet block: calls a customer, keeps them for one use and lets them go.
    /// </summary>
    public class WCController
    {
        private readonly ToiletController _toilet;
        private PeopleController _customer;
        private bool _inUse;
        private float _duration;
        private float _timeLeft;

        public int Index { get; }
        public bool IsFree => _customer == null;

        public WCController(ToiletController toilet, int index)
        {
            _toilet = toilet;
            Index = index;
        }

        internal void Call(PeopleController customer)
        {
            _customer = customer;
            customer.ComeToWC(this, _toilet.View.GetCostumerPosition(Index));
        }

        /// <summary>
        /// The use starts when the called customer reaches the WC.
        /// </summary>
        public void CustomerArrived()
        {
            if (_customer == null || _inUse)
            {
                return;
            }

            _inUse = true;
            _duration = _toilet.GetRideDuration(true);
            _timeLeft = _duration;
            _toilet.OnUseStarted(this);
        }

        internal void Tick(float deltaTime)
        {
            if (!_inUse)
            {
                return;
            }

            _timeLeft -= deltaTime;
            if (_timeLeft > 0)
            {
                _toilet.OnUseProgress(this, _timeLeft / _duration);
                return;
            }

            PeopleController customer = _customer;
            _customer = null;
            _inUse = false;
            _toilet.OnUseFinished(this, customer);
        }
    }
}
