/*
 * Defines the per-customer data record, a helper that plays pooled particle effects on a customer,
 * a set of small states that steer a customer's view toward targets and notify market, employee or
 * toilet objects on arrival, and PeopleSystem, which owns every active customer controller keyed
 * by id. States share one PeopleModel with the view: most write targetPosition and then call
 * MoveToTargetPosition, and several latch a flag so an arrival is reported once per Enter.
 * PeopleSystem builds controllers from the market's restored list or from fresh ids, routes
 * commands by id, ticks every controller, and removes customers in two phases. DeletePeople queues
 * an id; ProcessDeletedPeople later removes it from the market, returns the view to the pool and
 * drops the dictionary entry.
 */
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Toilets;
using Pathfinding;
using UnityEngine;
using STATE = Zaltanix.IdleMarket.People.PeopleModel.eStatus;

#region PEOPLE_MODEL

namespace Zaltanix.IdleMarket.People
{
    /// <summary>
    /// Plain mutable record shared by a customer's controller, view and states; the states read and
    /// write its fields directly.
    /// </summary>
    public class PeopleModel
    {
        public enum RewardType
        {
            None,
            Money,
            Gems,
            MoneyFromMissingGems
        }

        /// <summary>
        /// Aliased as STATE at the top of the file; PeopleStateWaiting.Exit compares the current
        /// value against CHECKOUT.
        /// </summary>
        public enum eStatus
        {
            PARKING,
            WAITING,
            WAY_TO_SHOP_QUEUE,
            WAY_TO_EMPLOYEE,
            WAY_TO_CHECKOUT,
            CHECKOUT,
            WAY_TO_PARKING,
            EXIT,
            EXIT_BRIDGE,
            VIP_PATH,
            WAY_TO_BUY_TICKETS,
            BUYING_TICKETS,
            WAY_TO_WC,
            WAITING_WC,
            NONE
        }

        /// <summary>
        /// Key of this customer in PeopleSystem._activePeople; PeopleSystem.Init moves its id
        /// counter past every restored id.
        /// </summary>
        public int id;
        public eStatus status;
        /// <summary>
        /// The VIP money path splits this amount evenly across its path points, and pays it whole
        /// when no path points exist.
        /// </summary>
        public double accumulatedCash;
        /// <summary>
        /// Added to the waiting-zone time limit in PeopleStateWaiting; cleared on leaving that
        /// state unless the status is CHECKOUT, and always cleared by PeopleStateWaitingWC.Exit.
        /// </summary>
        public float extraTimeForNextWaitInZone;
        public RewardType reward;
        public bool isVIP;
        /// <summary>
        /// A value above zero makes PeopleStateMoveVIP use the gems path instead of the money path.
        /// </summary>
        public int rewardVIPGems;
        public float rewardVIPMoneyMultiplier;
        public int visitedZonesORed;
        public int totalVisitedZones;
        /// <summary>
        /// Must be set before entering PeopleStateWayToEmployee, whose arrival handler calls it
        /// without a null check.
        /// </summary>
        internal EmployeeController targetEmployee;
        /// <summary>
        /// Must be set before entering PeopleStateWayToWc, whose arrival handler calls it without a
        /// null check.
        /// </summary>
        internal WCController targetWc;
        /// <summary>
        /// Most states write this before calling MoveToTargetPosition; PeopleStateWayToShop and
        /// PeopleStateWayToBuyTickets move to whatever value was already stored here.
        /// </summary>
        internal Vector3 targetPosition;
        internal GeneratorControllerBase targetZone;
        /// <summary>
        /// Read by PeopleStateCheckout.Enter to fetch this customer's queue position.
        /// </summary>
        public CheckoutController checkoutController;
        /// <summary>
        /// Null means the customer has no car; the three properties below check for that before
        /// reading car.Model.
        /// </summary>
        public CarController car;
        public bool walkingOut;
        public bool hasArrivedToZone;
        public bool targetReached;

        /// <summary>
        /// Returns the CarModel.NO_PARKING_SLOT_INDEX sentinel when there is no car, otherwise the
        /// car's own slot index.
        /// </summary>
        public int parkingSlot
        {
            get
            {
                if(car == null)
                {
                    // There is no slot to read without a car.
                    return CarModel.NO_PARKING_SLOT_INDEX;
                }

                return car.Model.parkingSlotIndex;
            }
            
        }

        /// <summary>
        /// False both when there is no car and when the car's slot is not underground.
        /// </summary>
        public bool IsCarParkedUnderground
        {
            get
            {
                if(car == null)
                {
                    return false;
                }

                return car.Model.IsParkingSlotUnderground;
            }
        }
        
        /// <summary>
        /// False when there is no car, otherwise whatever the car model reports.
        /// </summary>
        public bool HasCarParkingSlotAssigned
        { 
            get
            {
                if(car == null)
                {
                    return false;
                }

                return car.Model.HasParkingSlot;
            }
        }
    }
}
#endregion
#region PEOPLE_PARTICLE_CONTROLLER
namespace Zaltanix.IdleMarket.People
{
    using Pool;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using Zenject;

    /// <summary>
    /// Plays pooled effects parented to _particleParent, at a per-effect local offset configured in
    /// the inspector; Initialize must run first for those offsets to apply.
    /// </summary>
    public class PeopleParticleController : MonoBehaviour
    {
        /// <summary>
        /// These names are used both as pool keys and as lookup keys into the offset table.
        /// </summary>
        public const string PAY_FX = "FX_Cash";
        public const string ANGRY_FX = "FX_Warning1";
        public const string ANGRY_OF_WAITING_FX = "FX_Warning2";
        public const string SICK_FX = "FX_Warning3";
        public const string RESPAWN_FROM_CABIN_FX = "FX_respawnFromCabin";
        /// <summary>
        /// One inspector row pairing an effect name with its local offset.
        /// </summary>
        [Serializable]
        public struct ParticlePosition
        {
            public string particleId;
            public Vector3 localPosition;
        }

        [Inject(Id = "gameplay")]
        private GameObjectPool _pool;
        [SerializeField] private Transform _particleParent;

        [SerializeField, Sirenix.OdinInspector.TableList]
        private List<ParticlePosition> _particlePositions;

        /// <summary>
        /// Filled once by Initialize from _particlePositions; empty until then, so every effect
        /// falls back to the default offset.
        /// </summary>
        private Dictionary<string, Vector3> _particlePositionsDictionary = new Dictionary<string, Vector3>();
        private bool _isInitialized;

        /// <summary>
        /// Takes an effect from the pool by name and plays it under _particleParent. With no offset
        /// entry for the name it plays at local (0, 1, 0); when the pool returns null nothing
        /// plays.
        /// </summary>
        public void PlayParticle(string particleName)
        {
            Vector3 position = new Vector3(0f, 1f, 0f);

            var pooleable = _pool.Provide<Zaltanix.IdleMarket.Utils.ParticlePooleable>(particleName);
            if (pooleable != null)
            {
                if (_particlePositionsDictionary.TryGetValue(particleName, out Vector3 localPosition)) position = localPosition;
                pooleable.Play(_particleParent.transform, position);
            }
        }

        /// <summary>
        /// Visits each direct child of _particleParent and disposes those that carry a
        /// ParticlePooleable; other children are left alone.
        /// </summary>
        public void Dispose()
        {
            foreach (Transform fxObj in _particleParent)
            {
                var pooleable = fxObj.GetComponent<Zaltanix.IdleMarket.Utils.ParticlePooleable>();
                if (pooleable != null) pooleable.Dispose();
            }
        }

        /// <summary>
        /// The _isInitialized guard makes later calls do nothing, so entries are added only once;
        /// Dictionary.Add throws if two rows share the same particleId.
        /// </summary>
        public void Initialize()
        {
            if (!_isInitialized)
            {
                foreach (ParticlePosition particlePosition in _particlePositions)
                {
                    _particlePositionsDictionary.Add(particlePosition.particleId, particlePosition.localPosition);
                }

                _isInitialized = true;
            }
        }
    }
}

#endregion

#region PEOPLE_STATE_BASE
namespace Zaltanix.IdleMarket.People
{
    using Zaltanix.IdleMarket.Model;
    using Zaltanix.IdleMarket.Market;
    using Zaltanix.IdleMarket.VIP;

    /// <summary>
    /// Shared fields and empty Enter/Tick/Exit hooks; each subclass overrides only the hooks it
    /// needs.
    /// </summary>
    internal class PeopleStateBase
    {
        protected MarketSystem _marketSystem;
        protected PeopleModel _model;
        protected PeopleView _view;

        public PeopleStateBase(PeopleModel model, PeopleView view, MarketSystem marketSystem)
        {
            _marketSystem = marketSystem;
            _model = model;
            _view = view;
        }

        public virtual void Enter()
        {
        }

        public virtual void Tick(float deltaTime)
        {
        }

        public virtual void Exit()
        {
        }
    }
}
#endregion

#region PEOPLE_STATE_BUYING_TICKETS
namespace Zaltanix.IdleMarket.People
{
    using Zaltanix.IdleMarket.Market;

    /// <summary>
    /// Stops the view in place and clears TargetReached, then latches informedZone the first time
    /// the view reports reaching its target.
    /// </summary>
    internal class PeopleStateBuyingTickets : PeopleStateBase
    {
        public bool informedZone;

        public PeopleStateBuyingTickets(PeopleModel model, PeopleView view, MarketSystem market) : base(model, view, market)
        {
        }

        public override void Enter()
        {
            informedZone = false;
            _view.TargetReached = false;
            _view.StopWalking();
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override void Tick(float deltaTime)
        {
            // The flag keeps this branch from running again on later ticks within the same stay in
            // the state.
            if(_view.TargetReached && !informedZone)
            {
                informedZone = true;
            }
        }
    }
}

#endregion
#region PEOPLE_STATE_CHECKOUT

namespace Zaltanix.IdleMarket.People
{
    using Zaltanix.IdleMarket.Market;

    /// <summary>
    /// Moves the customer to the queue slot the checkout assigns to this id; arrival is not tracked
    /// here.
    /// </summary>
    internal class PeopleStateCheckout : PeopleStateBase
    {
        public PeopleStateCheckout(PeopleModel model, PeopleView view, MarketSystem market) : base(model, view, market)
        {
        }

        public override void Enter()
        {
            // Requires checkoutController to be set before entering.
            _model.targetPosition = _model.checkoutController.GetPositionInQueue(_model.id);
            _view.MoveToTargetPosition();
        }

        public override void Exit()
        {
            base.Exit();
        }
    }
}
#endregion
#region PEOPLE_STATE_EXIT

namespace Zaltanix.IdleMarket.People
{
    using Zaltanix.IdleMarket.Market;

    /// <summary>
    /// Walks the customer out of the market, then on arrival hands the car back one passenger and
    /// queues the customer for deletion.
    /// </summary>
    internal class PeopleStateExit : PeopleStateBase
    {
        private PeopleSystem _peopleSystem;
        private bool readyToDelete;

        public PeopleStateExit(PeopleModel model, PeopleView view, MarketSystem market, PeopleSystem peopleSystem) : base(model, view, market)
        {
            _peopleSystem = peopleSystem;
        }

        public override void Enter()
        {
            readyToDelete = false;
            _view.ExitMarket();
        }

        public override void Tick(float deltaTime)
        {
            // readyToDelete makes the car notification and DeletePeople run only once per Enter,
            // even if further ticks arrive before the customer is removed.
            if(_view.hasArrivedToZone && !readyToDelete)
            {
                // Customers without a car skip the notification.
                if (_model.car != null) 
                    _model.car.OnePeopleReturned();
                
                readyToDelete = true;
                _peopleSystem.DeletePeople(_model.id);
            }
        }
    }
}
#endregion
#region PEOPLE_STATE_MOVE_VIP

namespace Zaltanix.IdleMarket.People
{
    using Zaltanix.IdleMarket.Generators;
    using Zaltanix.IdleMarket.Market;
    using Zaltanix.IdleMarket.Model;
    using Zaltanix.IdleMarket.VIP;
    using System.Collections;

    /// <summary>
    /// Walks a VIP along a fixed list of path points taken from the market: the gems path when
    /// rewardVIPGems is above zero, otherwise the money path.
    /// </summary>
    internal class PeopleStateMoveVIP : PeopleStateBase
    {
        private VIPSystem _vipSystem;
        private float waitingTime;
        private int actualPoint;
        private Transform[] points;
        private PeopleVIPView _vipView => _view as PeopleVIPView;
        private bool fxShow;
        private double _totalMoneyPerPoint;

        public PeopleStateMoveVIP(PeopleModel model, PeopleView view, MarketSystem market, VIPSystem vipSystem) : base(model, view, market)
        {
            _vipSystem = vipSystem;
        }

        public override void Enter()
        {
            actualPoint = 0;
            
            if (_model.rewardVIPGems > 0)
            {
                points = _marketSystem.GetVIPGemsPathPoints();
            }
            else
            {
                points = _marketSystem.GetVIPMoneyPathPoints();
                // Example: accumulatedCash 300 over 4 points gives 75 per point. With an empty
                // array this division yields infinity or NaN, but the empty-path branch below then
                // pays the full amount directly.
                _totalMoneyPerPoint = _model.accumulatedCash / points.Length;
            }

            fxShow = false;

            // The first step fails only when the path is empty; the whole accumulated cash is then
            // added at once and the VIP system is told the person is leaving.
            if (!GoToNextPoint())
            {
                Debug.LogError($"No points defined in market for VIP path!");
                _marketSystem.AddMoneyAmount(_model.accumulatedCash);
                _vipSystem.ExitMarket(_model.id);
            }

            waitingTime = 0;
        }

        public override void Exit()
        {
            _view.CancelPersonAnimation();
        }

        public override void Tick(float deltaTime)
        {
        }
        
        
        /// <summary>
        /// Coroutine that pauses 0.5 seconds, then advances to the next point, or tells the VIP
        /// system the person is leaving once the path is used up.
        /// </summary>
        private IEnumerator WaitAndGoNextPoint()
        {
            yield return new WaitForSeconds(.5f);
            if (!GoToNextPoint())
            {
                _vipSystem.ExitMarket(_model.id);
            }
            
            fxShow = false;
        }

        /// <summary>
        /// actualPoint is the index of the next point to visit. With 3 points, the first three
        /// calls target points 0, 1 and 2 and return true; the fourth returns false without moving.
        /// </summary>
        protected bool GoToNextPoint()
        {
            if (actualPoint < points.Length)
            {
                _model.targetPosition = points[actualPoint].position;
                _view.MoveToTargetPosition();
                actualPoint++;
                return true;
            }

            return false;
        }
    }
}
#endregion
#region PEOPLE_STATE_PARKING

namespace Zaltanix.IdleMarket.People
{
    using Zaltanix.IdleMarket.Market;

    /// <summary>
    /// All three hooks are empty, so this state adds no behaviour of its own.
    /// </summary>
    internal class PeopleStateParking : PeopleStateBase
    {
        public PeopleStateParking(PeopleModel model, PeopleView view, MarketSystem marketSystem) : base(model, view, marketSystem)
        {
        }

        public override void Enter()
        {
        }

        public override void Exit()
        {
        }

        public override void Tick(float deltaTime)
        {
        }
    }
}
#endregion
#region PEOPLE_STATE_WAITING

namespace Zaltanix.IdleMarket.People
{
    using Zaltanix.IdleMarket.Market;
    using Zaltanix.IdleMarket.Model;

    /// <summary>
    /// Keeps the customer wandering between random waiting positions until the time limit forces
    /// them out of the waiting zone.
    /// </summary>
    internal class PeopleStateWaiting : PeopleStateBase
    {
        private float waitingTime;

        public PeopleStateWaiting(PeopleModel model, PeopleView view, MarketSystem market) : base(model, view, market)
        {
        }

        public override void Enter()
        {
            _model.targetPosition = _marketSystem.GetRandomWaitingPosition();
            _view.MoveToTargetPosition();
            waitingTime = 0;
        }

        public override void Exit()
        {
            // Status is read as it stands at Exit time, so the extra time is kept only when the
            // status has already changed to CHECKOUT.
            if(_model.status != STATE.CHECKOUT)
            {
                _model.extraTimeForNextWaitInZone = 0;
            }
            _view.CancelPersonAnimation();
        }

        public override void Tick(float deltaTime)
        {
            waitingTime += deltaTime;
            // Example: with a limit of 10 and extra time 2, the forced exit is requested on the
            // first tick where waitingTime passes 12. No flag is set, so the request repeats on
            // each tick while this state stays active.
            if (waitingTime > MarketConfigurationStaticModel.maxTimeInWaitingZone + _model.extraTimeForNextWaitInZone)
            {
                _marketSystem.ForceExitWaitingZone(_model.id);
            }

            // Each time a spot is reached a new random one is picked, so the customer never stands
            // still here.
            if(_view.TargetReached)
            {
                _model.targetPosition = _marketSystem.GetRandomWaitingPosition();
                _view.MoveToTargetPosition();
            }
        }
    }
}
#endregion
#region PEOPLE_STATE_WAITING_WC

namespace Zaltanix.IdleMarket.People
{
    using Zaltanix.IdleMarket.Market;
    using Zaltanix.IdleMarket.Model;

    /// <summary>
    /// Same wandering as PeopleStateWaiting, but uses the toilet-zone limit with no extra time, and
    /// always clears the extra time on exit.
    /// </summary>
    internal class PeopleStateWaitingWC : PeopleStateBase
    {
        private float waitingTime;

        public PeopleStateWaitingWC(PeopleModel model, PeopleView view, MarketSystem market) : base(model, view, market)
        {
        }

        public override void Enter()
        {
            _model.targetPosition = _marketSystem.GetRandomWaitingPosition();
            _view.MoveToTargetPosition();
            waitingTime = 0;
        }

        public override void Exit()
        {
            _model.extraTimeForNextWaitInZone = 0;
            _view.CancelPersonAnimation();
        }

        public override void Tick(float deltaTime)
        {
            waitingTime += deltaTime;
            // No flag is set, so once the limit is passed the forced exit is requested on every
            // tick while this state stays active.
            if (waitingTime > MarketConfigurationStaticModel.maxTimeInWaitingWCZone)
            {
                _marketSystem.ForceExitWaitingWCZone(_model.id);
            }

            if(_view.TargetReached)
            {
                _model.targetPosition = _marketSystem.GetRandomWaitingPosition();
                _view.MoveToTargetPosition();
            }
        }
    }
}
#endregion
#region PEOPLE_STATE_WAY_TO_BUY_TICKETS

namespace Zaltanix.IdleMarket.People
{
    using Zaltanix.IdleMarket.Market;
    /// <summary>
    /// Moves to the targetPosition already stored by the caller and latches informedZone on first
    /// arrival.
    /// </summary>
    internal class PeopleStateWayToBuyTickets : PeopleStateBase
    {
        public bool informedZone;
        public PeopleStateWayToBuyTickets(PeopleModel model, PeopleView view, MarketSystem market) : base(model, view, market)
        {
        }

        public override void Enter()
        {
            informedZone = false;
            _view.MoveToTargetPosition();
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override void Tick(float deltaTime)
        {
            if (_view.TargetReached && !informedZone)
            {
                informedZone = true;
            }
        }
    }
}

#endregion
#region PEOPLE_STATE_WAY_TO_CHECKOUT

namespace Zaltanix.IdleMarket.People
{
    using Zaltanix.IdleMarket.Market;

    /// <summary>
    /// Walks to a random checkout waiting position and joins the checkout queue only after both
    /// arriving and spending at least one second in the state.
    /// </summary>
    internal class PeopleStateWayToCheckout : PeopleStateBase
    {
        private bool informed;
        private float timeToWait;

        public PeopleStateWayToCheckout(PeopleModel model, PeopleView view, MarketSystem market) : base(model, view, market)
        {
        }

        public override void Enter()
        {
            timeToWait = 1;
            informed = false;
            _model.targetPosition = _marketSystem.GetRandomCheckoutWaitingPosition();
            _view.MoveToTargetPosition();
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override void Tick(float deltaTime)
        {
            // The check runs before the decrement, so the tick that brings timeToWait to zero or
            // below does not qualify itself; the next tick can. At 60 ticks per second, the
            // earliest join is about the 61st tick.
            if (timeToWait <= 0 && _view.TargetReached && !informed)
            {
                informed = true;
                // informed ensures the customer is added to the queue only once per Enter.
                _marketSystem.AddToCheckoutQueue(_model.id);
            }

            timeToWait -= deltaTime;
        }
    }
}
#endregion
#region PEOPLE_STATE_WAY_TO_EMPLOYEE

namespace Zaltanix.IdleMarket.People
{
    using Zaltanix.IdleMarket.Market;

    /// <summary>
    /// Moves to the employee's position and calls CustomerArrived on that employee exactly once per
    /// Enter.
    /// </summary>
    internal class PeopleStateWayToEmployee : PeopleStateBase
    {
        private bool _informedZone;

        public PeopleStateWayToEmployee(PeopleModel model, PeopleView view, MarketSystem market) : base(model, view, market)
        {
        }

        public override void Enter()
        {
            _informedZone = false;

            // A customer already standing at the target is reported at once instead of being sent
            // to move.
            if (_view.IsInTargetPosition)
            {
                InformArrived();
            }
            else
            {
                _view.MoveToTargetPosition();
            }
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override void Tick(float deltaTime)
        {
            if (_view.TargetReached && !_informedZone) {
                InformArrived();
            }
        }

        private void InformArrived()
        {
            _model.targetEmployee.CustomerArrived();
            _informedZone = true;
        }
    }
}
#endregion
#region PEOPLE_STATE_WAY_TO_PARKING

namespace Zaltanix.IdleMarket.People
{
    using Zaltanix.IdleMarket.Market;

    /// <summary>
    /// Walks to the market exit transform and, after both arriving and spending at least one second
    /// in the state, asks the market once to remove the customer.
    /// </summary>
    internal class PeopleStateWayToParking : PeopleStateBase
    {
        private bool informed;
        private float timeToWait;

        public PeopleStateWayToParking(PeopleModel model, PeopleView view, MarketSystem market) : base(model, view, market)
        {
        }

        public override void Enter()
        {
            timeToWait = 1;
            informed = false;
            _model.targetPosition = _marketSystem.GetExitTransform().position;
            _view.MoveToTargetPosition();
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override void Tick(float deltaTime)
        {
            // Same ordering as the checkout walk: the timer is decremented after the check, and
            // informed keeps ExitMarket from being called twice.
            if (timeToWait <= 0 && _view.TargetReached && !informed)
            {
                informed = true;

                _marketSystem.ExitMarket(_model.id);
            }

            timeToWait -= deltaTime;
        }
    }
}
#endregion
#region PEOPLE_STATE_WAY_TO_SHOP

namespace Zaltanix.IdleMarket.People
{
    using Zaltanix.IdleMarket.Market;

    /// <summary>
    /// Moves to the targetPosition already stored by the caller and latches informedZone on first
    /// arrival.
    /// </summary>
    internal class PeopleStateWayToShop : PeopleStateBase
    {
        public bool informedZone;
        public PeopleStateWayToShop(PeopleModel model, PeopleView view, MarketSystem market) : base(model, view, market)
        {
        }

        public override void Enter()
        {
            informedZone = false;
            _view.MoveToTargetPosition();
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override void Tick(float deltaTime)
        {
            if (_view.TargetReached && !informedZone)
            {
                informedZone = true;
            }
        }
    }
}
#endregion
#region PEOPLE_STATE_WAY_TO_WC

namespace Zaltanix.IdleMarket.People
{
    using Zaltanix.IdleMarket.Market;

    /// <summary>
    /// Mirrors PeopleStateWayToEmployee, but reports arrival to the assigned toilet controller
    /// instead.
    /// </summary>
    internal class PeopleStateWayToWc : PeopleStateBase
    {
        private bool _informedZone;

        public PeopleStateWayToWc(PeopleModel model, PeopleView view, MarketSystem market) : base(model, view, market)
        {
        }

        public override void Enter()
        {
            _informedZone = false;

            if (_view.IsInTargetPosition)
            {
                InformArrived();
            }
            else
            {
                _view.MoveToTargetPosition();
            }
        }

        public override void Exit()
        {
            base.Exit();
        }

        public override void Tick(float deltaTime)
        {
            if (_view.TargetReached && !_informedZone) {
                InformArrived();
            }
        }

        private void InformArrived()
        {
            _model.targetWc.CustomerArrived();
            _informedZone = true;
        }
    }
}
#endregion
#region PEOPLE_SYSTEM

namespace Zaltanix.IdleMarket.People
{
    using Zaltanix.IdleMarket.Pool;
    using Zaltanix.IdleMarket.Market;
    using Zaltanix.IdleMarket.VIP;
    using System.Collections.Generic;
    using Zenject;
    using Toilets;

    /// <summary>
    /// Owns every active customer controller keyed by model id, creates normal and VIP customers,
    /// forwards commands by id, and deletes in two phases.
    /// </summary>
    public class PeopleSystem
    {
        /// <summary>
        /// Checked only by CreateNormalClient, against active customers plus those still waiting in
        /// the delete queue.
        /// </summary>
        public readonly int MAX_SIMULATENOUS_PEOPLE = 1500;

        [Inject(Id = "gameplay")]
        private GameObjectPool _gameplayPool;
        [Inject]
        private MarketSystem _marketSystem;
        [Inject]
        protected VIPSystem VIPSystem { get; private set; }
        [Inject]
        private ToiletSystem _toiletSystem;

        /// <summary>
        /// Next id to hand out; it only ever grows, and Init sets it one past the highest restored
        /// id.
        /// </summary>
        protected int IdCounter { get; private set; }

        private Dictionary<int, PeopleController> _activePeople;
        /// <summary>
        /// Ids queued by DeletePeople and drained by ProcessDeletedPeople. An id queued twice is
        /// harmless, because the second pass finds it already gone from _activePeople.
        /// </summary>
        private List<int> _peopleToDelete;

        /// <summary>
        /// Linear scan over all active customers on every read.
        /// </summary>
        public int PeoplePurchasingCount {
            get {
                var count = 0;
                foreach(KeyValuePair<int, PeopleController> kvp in _activePeople) {
                    if(kvp.Value.IsPurchasingInMarket) {
                        count += 1;
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Must run before any other member, since it creates both collections; each person
        /// restored from the market gets a fresh pooled view and an initialized controller.
        /// </summary>
        public void Init()
        {
            IdCounter = 0;

            _activePeople = new Dictionary<int, PeopleController>();

            //Instantiates the waiting people from the market
            _peopleToDelete = new List<int>();
            var peopleList = _marketSystem.GetPeopleList();

            foreach (var p in peopleList)
            {
                PeopleController peopleController = new PeopleController(_marketSystem, p, this.GenerateNewPeopleView(), this, VIPSystem);
                peopleController.Initialize();
                _activePeople.Add(p.id, peopleController);

                // New ids start past the restored ones, so a new client never reuses a key.
                if (p.id >= IdCounter) IdCounter = p.id + 1;
            }
        }

        /// <summary>
        /// Returns null for unknown ids, unlike the indexer-based methods below, which throw
        /// KeyNotFoundException.
        /// </summary>
        public PeopleController GetControllerFor(int peopleId)
        {
            if (_activePeople.ContainsKey(peopleId))
            {
                return _activePeople[peopleId];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null at the cap. Example: 1400 active plus 100 pending deletion equals 1500, so
        /// no client is created.
        /// </summary>
        public PeopleController CreateNormalClient()
        {
            if (_activePeople.Count + _peopleToDelete.Count >= MAX_SIMULATENOUS_PEOPLE)
                return null;

            int id = IdCounter;
            IdCounter++;
            var model = new PeopleModel
            {
                id = id
            };

            PeopleController people = new PeopleController(_marketSystem, model, this.GenerateNewPeopleView(), this, VIPSystem);
            people.Initialize();
            _activePeople.Add(id, people);
            return people;
        }

        /// <summary>
        /// Draws its id from the same counter as normal clients, so ids stay unique across both
        /// kinds; the controller itself comes from the VIP system.
        /// </summary>
        public PeopleController CreateVIPClient()
        {
            int id = IdCounter;
            IdCounter++;
            PeopleController people = VIPSystem.CreatePerson(id);
            _activePeople.Add(id, people);
            return people;
        }


        /// <summary>
        /// An unknown id (-1) does nothing; having visited as many zones as are available sends the
        /// customer to the exit, otherwise to the waiting zone. Example: with 3 available zones, a
        /// count of 3 exits and a count of 2 waits.
        /// </summary>
        public void SetInWaitingZone(int id)
        {
            int visitedZones = GetVisitedZonesCount(id);
            if(visitedZones < 0)
            {
                return;
            }
            else if(visitedZones >= _marketSystem.GetAvaiableZones())
            {
                GoToExit(id);
            }
            else
            {
                GoToWaitingZone(id);
            }
        }

        private void GoToWaitingZone(int id)
        {
            PeopleController people = GetControllerFor(id);
            if (people == null)
            {
                return;
            }

            // The id is queued in the market before the controller switches, and an unknown id
            // leaves the queue untouched.
            _marketSystem.AddToWaitingZoneQueue(id);
            people.GoToWaitingZone();
        }
        

        public void GoToWaitingWCZone(int id)
        {
            PeopleController people = GetControllerFor(id);
            if (people == null)
            {
                return;
            }

            // Queues the id with the toilet system before the controller switches; unknown ids do
            // nothing.
            _toiletSystem.AddToToiletQueue(id);
            people.GoToWaitingWCZone();
        }

        /// <summary>
        /// Return the amount of zones visited by the client
        /// if the client id is invalid it will return -1
        /// </summary>
        public int GetVisitedZonesCount(int clientId)
        {
            PeopleController people = GetControllerFor(clientId);
            if (people == null)
            {
                return -1;
            }

            return people.GetZonesVisited();
        }

        /// <summary>
        /// This method and the next two throw KeyNotFoundException for ids that are not active.
        /// </summary>
        public void ExitMarket(int peopleId)
        {
            _activePeople[peopleId].ExitMarket();
        }

        public void GoToExit(int peopleId)
        {
            _activePeople[peopleId].GoToExit();
        }

        public void GoToCheckout(int peopleId)
        {
            _activePeople[peopleId].GoToCheckout();
        }

        /// <summary>
        /// Always removes the id from the waiting zone; a customer who visited no zone leaves
        /// angry, anyone else is sent to the normal exit.
        /// </summary>
        public void ForceExitWaiting(int peopleId)
        {
            _marketSystem.RemoveFromWaitingZone(peopleId);
            
            var peopleController = _activePeople[peopleId];
            
            if (peopleController.GetZonesVisited() == 0)
            {
                peopleController.ExitMarketAngry();
            }
            else
            {
                GoToExit(peopleId);
            }
        }
        
        /// <summary>
        /// Removes the id from the toilet queue and makes the customer leave sick; throws for
        /// unknown ids.
        /// </summary>
        public void ForceExitWaitingWC(int peopleId)
        {
            _toiletSystem.RemoveFromWaitingWC(peopleId);
            _activePeople[peopleId].ExitMarketSick();
        }
        
        /// <summary>
        /// Second deletion phase: unregisters each queued id from the market, returns its view to
        /// the pool and drops its entry, then clears the queue.
        /// </summary>
        public void ProcessDeletedPeople()
        {
            var peopleToDeleteCount = _peopleToDelete.Count;
            int peopleId;
            
            for (int i = 0; i < peopleToDeleteCount; i++)
            {
                peopleId = _peopleToDelete[i];
                if (_activePeople.ContainsKey(peopleId))
                {
                    _marketSystem.RemovePeople(peopleId);
                    // Whatever the controller's Dispose returns is what gets unloaded back into
                    // the gameplay pool.
                    _gameplayPool.unloadObject(_activePeople[peopleId].Dispose());
                    _activePeople.Remove(peopleId);
                }

                // This check runs for every queued id, including ones already missing from
                // _activePeople.
                if(VIPSystem.IsVIPPerson(peopleId))
                {
                    VIPSystem.RemovePerson(peopleId);
                }
            }
            _peopleToDelete.Clear();
        }

        public double GetValueFor(int peopleId)
        {
            return _activePeople[peopleId].GetValue();
        }

        public Vector3 GetWorldPosition(int peopleId)
        {
            return _activePeople[peopleId].WorldPosition;
        }

        /// <summary>
        /// Sums GetValue only over customers currently purchasing in the market.
        /// </summary>
        public double GetTotalAccumulatedValue()
        {
            double result = 0;

            foreach(var activePerson in _activePeople)
            {
                var activePeople = activePerson.Value;

                if (activePeople.IsPurchasingInMarket)
                {
                    result += activePeople.GetValue();
                }
            }

            return result;
        }

        /// <summary>
        /// Queues every active id, then processes the queue at once, so all views are back in the
        /// pool before this returns.
        /// </summary>
        public void DeleteAll()
        {
            foreach (var person in _activePeople.Keys)
            {
                DeletePeople(person);
            }

            ProcessDeletedPeople();
        }

        /// <summary>
        /// Unknown ids are ignored. The entry stays in _activePeople until ProcessDeletedPeople
        /// runs, so lookups and Tick still reach it in between.
        /// </summary>
        public void DeletePeople(int id)
        {
            if (_activePeople.ContainsKey(id))
            {
                _activePeople[id].ChangeManParentView();
                _activePeople[id].EnterNoneState();
                _peopleToDelete.Add(id);

                if(VIPSystem.IsVIPPerson(id))
                {
                    VIPSystem.RemovePerson(id);
                }
            }
        }

        /// <summary>
        /// Ticks every controller in _activePeople, including those already queued for deletion.
        /// </summary>
        public void Tick(float deltaTime)
        {
            foreach (var person in _activePeople.Values)
            {
                person.Tick(deltaTime);
            }
        }

        public void AddValueTo(int id, double v)
        {
            _activePeople[id].AddValue(v);
        }

        private PeopleView GenerateNewPeopleView()
        {
            // Every customer view is taken from the gameplay pool under the "PeopleView" key.
            return _gameplayPool.getObject("PeopleView").GetComponent<PeopleView>();
        }

        /// <summary>
        /// Unknown ids are ignored; otherwise the customer pays its current value.
        /// </summary>
        public void PayInCheckout(int clientId)
        {
            if (_activePeople.TryGetValue(clientId, out var people))
            {
                var payingValue = GetValueFor(clientId);
                people.PayInCheckout(payingValue);
            }
        }
    }
}
#endregion
