using System.Collections.Generic;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.People;
using Zenject;

namespace Zaltanix.IdleMarket.Toilets
{
    /// <summary>
    /// Toilet block: queues the customers waiting for a toilet and sends the front of the queue to
    /// each free WC (one per employee). A used WC sends its customer back to the waiting zone.
    /// </summary>
    public class ToiletController : GeneratorControllerBase
    {
        [Inject]
        private ToiletSystem _toiletSystem;

        private readonly List<WCController> _wcs = new List<WCController>();

        public override void Init(GeneratorModel model)
        {
            if (model != _model)
            {
                _wcs.Clear();
            }

            base.Init(model);
        }

        /// <summary>
        /// Places a customer straight into the queue (offline repopulation).
        /// </summary>
        public void ComeToQueueNow(PeopleController people)
        {
            _model.peopleQueue.Add(people);
            people.ComeToToiletNow(this, GetQueuePosition(_model.peopleQueue.Count - 1));
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if (!_model.IsBuilt)
            {
                return;
            }

            for (int i = _wcs.Count; i < _model.TotalEmployees; i++)
            {
                _wcs.Add(new WCController(this, i));
            }

            while (_model.peopleQueue.Count < _model.MaxQueue)
            {
                PeopleController customer = _toiletSystem.GetCustomer();
                if (customer == null)
                {
                    break;
                }

                _model.peopleQueue.Add(customer);
                customer.ComeToToilet(this, GetQueuePosition(_model.peopleQueue.Count - 1));
            }

            foreach (var wc in _wcs)
            {
                if (wc.IsFree && _model.peopleQueue.Count > 0 && _model.peopleQueue[0].IsArrivedToShopQueue())
                {
                    PeopleController customer = _model.peopleQueue[0];
                    _model.peopleQueue.RemoveAt(0);
                    wc.Call(customer);
                    MoveQueueUp((people, position) => people.ComeToToilet(this, position));
                }

                wc.Tick(deltaTime);
            }
        }

        public override void Reset()
        {
            base.Reset();
            _wcs.Clear();
        }

        internal void OnUseStarted(WCController wc)
        {
            (_view as GeneratorView)?.StartProduction(wc.Index);
        }

        internal void OnUseProgress(WCController wc, float progress)
        {
            (_view as GeneratorView)?.UpdateProductionStatus(wc.Index, progress);
        }

        /// <summary>
        /// The customer gets the toilet's production added to their value and goes back to the
        /// waiting zone.
        /// </summary>
        internal void OnUseFinished(WCController wc, PeopleController customer)
        {
            (_view as GeneratorView)?.EndProduction(wc.Index);
            _marketSystem.PeopleDispatched(customer.GetId(), _model.GetCurrentProduction());
        }
    }
}
