using System;
using System.Collections.Generic;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.People;
using Zaltanix.Messaging;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Generators
{
    /// <summary>
    /// Base of every zone controller taken from the gameplay pool: holds the zone's model and view,
    /// forwards placement and visual refreshes to the view and switches boosts.
    /// </summary>
    public class GeneratorControllerBase : MonoBehaviour
    {
        [Inject]
        protected MarketSystem _marketSystem;

        [Inject]
        protected IMessageBus MessageBus { get; private set; }

        /// <summary>
        /// Found among the children when not set in the prefab.
        /// </summary>
        [SerializeField]
        protected GeneratorViewBase _view;

        /// <summary>
        /// Step between two places of the zone's queue, counted from the first customer point.
        /// </summary>
        [SerializeField]
        private Vector3 _queueStep;

        protected GeneratorModel _model;

        public GeneratorViewBase View => _view;

        /// <summary>
        /// Called on creation and again whenever the model changes (an employee is hired, the
        /// market is evolved); the view reloads its visual for the model.
        /// </summary>
        public virtual void Init(GeneratorModel model)
        {
            _model = model;
            if (_view == null)
            {
                _view = GetComponentInChildren<GeneratorViewBase>();
            }

            _view.Init(model);
        }

        public virtual void Tick(float deltaTime)
        {
        }

        /// <summary>
        /// Called after the model's level went up. Returns true when the level visual changed;
        /// nothing is refreshed when updateVisuals is false.
        /// </summary>
        public virtual bool BuildOrLevelUp(bool updateVisuals)
        {
            return updateVisuals && _view.RefreshVisuals(true, null);
        }

        public bool RefreshVisuals(bool changeVisuals = true, Action beforeRefreshVisuals = null)
        {
            return _view.RefreshVisuals(changeVisuals, beforeRefreshVisuals);
        }

        public void SetPosition(Transform newPosition)
        {
            _view.SetPosition(newPosition);
        }

        /// <summary>
        /// Clears the zone before the controller goes back to the pool.
        /// </summary>
        public virtual void Reset()
        {
            _view.Reset();
        }

        public void StartBoost()
        {
            _model.IsBoosted = true;
            _view.StartBoost();
            OnBoostStarted();
        }

        public void FinishBoost()
        {
            _model.IsBoosted = false;
            _view.FinishBoost();
        }

        protected virtual void OnBoostStarted()
        {
        }

        /// <summary>
        /// Seconds one ride (or one use) lasts. With applyBoost a boosted zone finishes at once, as
        /// a boosted checkout does; the offline simulation passes false.
        /// </summary>
        public float GetRideDuration(bool applyBoost)
        {
            if (applyBoost && _model.IsBoosted)
            {
                return 0f;
            }

            return _view.GetAmusementAnimationDuration();
        }

        /// <summary>
        /// Customers one round of rides carries: the cabin seats of every hired employee.
        /// </summary>
        public int GetClientsCapacity()
        {
            int capacity = 0;
            for (int i = 0; i < _model.TotalEmployees; i++)
            {
                capacity += _view.GetCabinCapacity(i);
            }

            return capacity;
        }

        /// <summary>
        /// Places a customer straight into the shop queue (offline repopulation). Only shops have it.
        /// </summary>
        public virtual void GoToShopNow(PeopleController people)
        {
            throw new NotSupportedException(GetType().Name + " has no shop queue");
        }

        /// <summary>
        /// A customer has paid cashProduction at the ticket point and now walks to the queue. Only
        /// shops sell tickets.
        /// </summary>
        public virtual void ComeToQueueFromTicket(PeopleController people, double cashProduction)
        {
            throw new NotSupportedException(GetType().Name + " sells no tickets");
        }

        /// <summary>
        /// Place index of the queue: one queue step per place behind the first customer point.
        /// </summary>
        protected Vector3 GetQueuePosition(int index)
        {
            return _view.GetCostumerPosition(0) + _queueStep * (index + 1);
        }

        /// <summary>
        /// Sends everybody already standing in the queue to their place again after the front left.
        /// </summary>
        protected void MoveQueueUp(Action<PeopleController, Vector3> comeToQueue)
        {
            List<PeopleController> queue = _model.peopleQueue;
            for (int i = 0; i < queue.Count; i++)
            {
                if (queue[i].GetModel().status == PeopleModel.eStatus.WAY_TO_SHOP_QUEUE)
                {
                    comeToQueue(queue[i], GetQueuePosition(i));
                }
            }
        }
    }
}
