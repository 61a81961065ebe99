/*
 * Runs one checkout counter as a queue with two phases. Tick waits until the head customer stands
 * at the counter, then counts down a processing time. When the time runs out, it charges the
 * ticket price, removes that customer and plays a sound. Customers arrive through Place or
 * SetPeopleOnQueue, which both append to the model's queue, and each one's spot is the first
 * customer position plus one displacement step per index. A boost makes processing instant and
 * ends the current customer at once.
 */
using Zaltanix.Core.Game.Audio;
using Zaltanix.IdleMarket.Events;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.People;
using Zaltanix.Messaging;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Checkout
{
    public class CheckoutController : GeneratorControllerBase
    {
        [Inject]
        private AudioSystem _audioSystem;

        [SerializeField]
        private Vector3 displacementQueue;

        private ePhase _phase;
        private float processingTimeLeft;
        private float _nextUpdateWidget;
        private float _processingDuration;
        private AudioSource _audioSource;

        public GeneratorView GeneratorView
        {
            get { return _view as GeneratorView; }
        }

        public override void Init(GeneratorModel model)
        {
            base.Init(model);

            _phase = ePhase.WAITING;
            _audioSource = GetComponentInChildren<AudioSource>();
        }

        public bool CanPlaceNew()
        {
            // A counter at level 0 takes nobody; above that, the queue must still be under the
            // model's maximum.
            if (_model.level > 0 && _model.queueCheckout.Count < _model.MaxQueue)
            {
                return true;
            }

            return false;
        }

        public double GetTicketCost()
        {
            return _model.GetTicketCost(_marketSystem.GetAvaiableZones());
        }

        public int GetQueueSize()
        {
            return _model.queueCheckout.Count;
        }

        public void Place(PeopleController man)
        {
            _model.queueCheckout.Add(man);
            man.EnterCheckout(this);
        }

        public Vector3 GetPositionInQueue(int peopleId)
        {
            for (int i = 0; i < _model.queueCheckout.Count; i++)
            {
                if (_model.queueCheckout[i].GetId() == peopleId)
                {
                    // Index 2 gives the base position plus twice displacementQueue. An id that is
                    // not in the queue gives Vector3.zero.
                    return _view.GetCostumerPosition(0) + displacementQueue * i;
                }
            }

            return Vector3.zero;
        }

        public void SetPeopleOnQueue(PeopleController man)
        {
            _model.queueCheckout.Add(man);
            man.EnterCheckout(this);
            man.SetOnCheckout(GetPositionInQueue(man.GetModel().id));

            // The queue is refreshed only when this customer is now the only one in it.
            if (_model.queueCheckout.Count == 1)
            {
                RefreshQueue();
            }
        }

        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            switch (_phase)
            {
                case ePhase.WAITING:
                    if (_model.queueCheckout.Count > 0)
                    {
                        // Processing starts only once the head customer reports being in position,
                        // so a customer still walking keeps the counter waiting.
                        if (_model.queueCheckout[0].InCheckoutPosition())
                        {
                            StartProcessing();
                        }
                    }

                    break;
                case ePhase.PROCESSING:

                    processingTimeLeft -= deltaTime;
                    if (processingTimeLeft > 0)
                    {
                        _nextUpdateWidget -= deltaTime;

                        UpdateProcessing();
                    }
                    else
                    {
                        EndProcessing();
                    }

                    break;
            }
        }

        public double GetCurrentProduction()
        {
            return _model.GetCurrentProduction();
        }

        private void RefreshQueue()
        {
            foreach (PeopleController people in _model.queueCheckout)
            {
                people.EnterCheckout(this);
            }
        }

        private void StartProcessing()
        {
            _phase = ePhase.PROCESSING;

            // A boosted counter gets a zero duration. The first processing tick then takes the
            // time left to zero or below and ends it, so UpdateProcessing never divides by zero.
            _processingDuration = _model.IsBoosted ? 0f : _model.CalculateCheckoutDuration();

            processingTimeLeft = _processingDuration;

            GeneratorView.StartProduction(0);

            // The first widget refresh comes after 0.05 seconds, then one every 0.1 seconds
            // through UpdateProcessing.
            _nextUpdateWidget = 0.05f;

            MessageBus.Notify(new PeopleCheckoutStartedEvent());
        }

        private void UpdateProcessing()
        {
            // Fraction of time left, falling from 1 toward 0: with 4 seconds in total and 1 second
            // left, it is 0.25.
            float timeProgress = processingTimeLeft / _processingDuration;

            if (_nextUpdateWidget <= 0)
            {
                GeneratorView.UpdateProductionStatus(0, timeProgress);
                _nextUpdateWidget += 0.1f;
            }
        }

        private void EndProcessing()
        {
            // The head customer is read before RemoveAt(0), so the charge, the checkout and the
            // pay event all go to the person just served. The refresh after removal re-enters the
            // rest, whose indices have each dropped by one.
            PeopleController people = _model.queueCheckout[0];

            double ticketCost = _model.GetTicketCost(_marketSystem.GetAvaiableZones());

            people.AddValue(ticketCost);

            _marketSystem.Checkout(people.GetId());

            _model.queueCheckout.RemoveAt(0);

            RefreshQueue();

            _phase = ePhase.WAITING;

            GeneratorView.EndProduction(0);

            PlayRandomCheckout();

            MessageBus.Notify(new PeopleCheckoutFinishedEvent());
            
            MessageBus.Notify(new PeoplePayInCheckoutEvent(people, this));
        }

        protected override void OnBoostStarted()
        {
            if (_phase == ePhase.PROCESSING)
                EndProcessing();
        }

        private void PlayRandomCheckout()
        {
            // Integer Random.Range(0, 100) yields 0 to 99, so values 0 to 5 pick the happy sound
            // about 6 times in 100. Random.Range(1, 5) picks a suffix from 1 to 4.
            string generateAudioPrefix = Random.Range(0, 100) <= 5 ? "happy_client_" : "cash_register_";

            int randomCheckoutIndex = Random.Range(1, 5);

            string audioName = generateAudioPrefix + randomCheckoutIndex;
            
            if (_audioSource == null)
            {
                _audioSource = GetComponentInChildren<AudioSource>();
            }
            
            _audioSource.clip = _audioSystem.FindClip(audioName, AudioSystem.ECategory.SOUND);
            _audioSource.Play();
        }

        public bool BoosActive()
        {
            return _model.IsBoosted;
        }

        private enum ePhase
        {
            WAITING,
            PROCESSING
        }
    }
}
