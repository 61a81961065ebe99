/*
 * Runs one customer as a state machine over PeopleModel.eStatus. Each status maps to a state
 * object that is built once in Initialize and reused. EnterStatus exits the current state, writes
 * the status to the model and enters the new one. Tick drives the current state and then the view.
 * Public methods set target data on the model or view before choosing a status, and the view's
 * completion callbacks feed back into the market and people systems. Initialize must run before
 * any status change or Tick, because the state table is created there.
 */
using System.Collections.Generic;
using Zaltanix.IdleMarket.Cars;
using Zaltanix.IdleMarket.Checkout;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Toilets;
using Zaltanix.IdleMarket.VIP;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.People
{
    public class PeopleController
    {
        MarketSystem _marketSystem;
        PeopleModel _model;
        PeopleView _view;
        PeopleSystem _peopleSystem;
        VIPSystem _vipSystem;

        /// <summary>
        /// Holds one state instance per status, built in Initialize. Instances persist across
        /// re-entries, so any fields they keep, such as the flag read in IsArrivedToShopQueue,
        /// survive between visits.
        /// </summary>
        Dictionary<PeopleModel.eStatus, PeopleStateBase> _states;
        PeopleStateBase _currentState;

        /// <summary>
        /// Drop-off point after a cabin visit. SitOncabin stores it with random jitter, and
        /// LeaveCabin walks to it.
        /// </summary>
        public Vector3 leaveCabinPosition;
        public bool selectedToEnterCabin;

        /// <summary>
        /// True from LeaveCabin until OnLeaveCabinComplete. While it is set, EnterStatus ignores
        /// every status change.
        /// </summary>
        private bool leavingCabin;
        public Vector3 WorldPosition => _view.VisualWorldPosition;
        public GameObject VisualObject => _view.VisualObject;

        //Returns if the man has done or is about to do some purchasing or deposit in the market
        public bool IsPurchasingInMarket
        {
            get
            {
                switch (_model.status)
                {
                    case PeopleModel.eStatus.WAITING:
                    case PeopleModel.eStatus.WAY_TO_SHOP_QUEUE:
                    case PeopleModel.eStatus.WAY_TO_EMPLOYEE:
                    case PeopleModel.eStatus.WAY_TO_CHECKOUT:
                    case PeopleModel.eStatus.CHECKOUT:
                    case PeopleModel.eStatus.WAY_TO_BUY_TICKETS:
                    case PeopleModel.eStatus.BUYING_TICKETS:
                    case PeopleModel.eStatus.WAITING_WC:
                        return true;
                    case PeopleModel.eStatus.PARKING:
                    case PeopleModel.eStatus.WAY_TO_PARKING:
                    case PeopleModel.eStatus.EXIT:
                    case PeopleModel.eStatus.EXIT_BRIDGE:
                    case PeopleModel.eStatus.VIP_PATH:
                    case PeopleModel.eStatus.WAY_TO_WC:
                    case PeopleModel.eStatus.NONE:
                        return false;
                    // Any status not listed above logs an error and counts as not purchasing. New
                    // statuses need an explicit case here.
                    default:
                        Debug.LogError("IsPurchasingInMarket not defined for the status "+_model.status);
                        return false;
                }
            }
        }

        public PeopleController(MarketSystem marketSystem, PeopleModel model, PeopleView view, PeopleSystem peopleSystem, VIPSystem vipSystem)
        {
            _marketSystem = marketSystem;
            _model = model;
            _view = view;
            _peopleSystem = peopleSystem;
            _vipSystem = vipSystem;
        }

        public void Initialize()
        {
            // A fresh table replaces any earlier one. Every status EnterStatus can receive needs
            // an entry, or the lookup there throws. Exit, exit-bridge and VIP states also get the
            // systems they need beyond the model and view.
            _states = new Dictionary<PeopleModel.eStatus, PeopleStateBase>();
            _states.Add(PeopleModel.eStatus.WAITING, new PeopleStateWaiting(_model, _view, _marketSystem));
            _states.Add(PeopleModel.eStatus.WAY_TO_SHOP_QUEUE, new PeopleStateWayToShop(_model, _view, _marketSystem));
            _states.Add(PeopleModel.eStatus.WAY_TO_BUY_TICKETS, new PeopleStateWayToBuyTickets(_model, _view, _marketSystem));
            _states.Add(PeopleModel.eStatus.BUYING_TICKETS, new PeopleStateBuyingTickets(_model, _view, _marketSystem));
            _states.Add(PeopleModel.eStatus.WAY_TO_EMPLOYEE, new PeopleStateWayToEmployee(_model, _view, _marketSystem));
            _states.Add(PeopleModel.eStatus.WAY_TO_WC, new PeopleStateWayToWc(_model, _view, _marketSystem));
            _states.Add(PeopleModel.eStatus.WAY_TO_CHECKOUT, new PeopleStateWayToCheckout(_model, _view, _marketSystem));
            _states.Add(PeopleModel.eStatus.CHECKOUT, new PeopleStateCheckout(_model, _view, _marketSystem));
            _states.Add(PeopleModel.eStatus.PARKING, new PeopleStateParking(_model, _view, _marketSystem));
            _states.Add(PeopleModel.eStatus.WAY_TO_PARKING, new PeopleStateWayToParking(_model, _view, _marketSystem));
            _states.Add(PeopleModel.eStatus.EXIT, new PeopleStateExit(_model, _view, _marketSystem, _peopleSystem));
            _states.Add(PeopleModel.eStatus.EXIT_BRIDGE, new PeopleStateExitBridge(_model, _view, _marketSystem, _peopleSystem));
            _states.Add(PeopleModel.eStatus.NONE, new PeopleStateBase(_model, _view, _marketSystem));
            _states.Add(PeopleModel.eStatus.VIP_PATH, new PeopleStateMoveVIP(_model, _view, _marketSystem, _vipSystem));
            _states.Add(PeopleModel.eStatus.WAITING_WC, new PeopleStateWaitingWC(_model, _view, _marketSystem));
            // The view is initialized after the states, with the same model instance they share.
            _view.Initialize(_model);
        }

        public void SetExtraTimeInWaitingZone(float extraTimeInWaitingZone)
        {
            this._model.extraTimeForNextWaitInZone = extraTimeInWaitingZone;
        }

        public void EnablePerson(int parkingSlotIndex, CarController car)
        {
            this._model.car = car;
            // The car is tied to the parking slot before the figure appears, so later parking
            // logic can find the slot through the model's car.
            car.AssociateWithParkingSlot(parkingSlotIndex);
            _view.SpawnPerson();
        }
        
        public void StartFromCar(int parkingSlotIndex, CarController car)
        {
            EnablePerson(parkingSlotIndex, car);
            // The market entry is deferred until the walk to the sidewalk finishes.
            _view.GoToMarketSidewalk(() => { _marketSystem.EnterToMarket(_model.id); });
        }

        public void StartFromTutorial(Vector3 point)
        {
            // The car is cleared so that ExitMarket later chooses the exit-bridge route for this
            // person.
            _model.car = null;
            _view.SpawnAt(point);
            _marketSystem.EnterToMarket(_model.id);
        }
        public void SetCarNull()
        {
            _model.car = null;
        }
        public void StartFromBus(Vector3 point)
        {
            SetCarNull();
            _view.SpawnAt(point);
            // Like StartFromCar, the market entry waits for the walk from the bus to end.
            _view.GoFromBusToMarket(() => { _marketSystem.EnterToMarket(_model.id); });
        }

        public void ExitMarketAngry()
        {
            _view.Angry();
            // The view shows the angry feedback first. The person then heads out through the
            // way-to-parking state.
            GoToExit();
        }
        public void ExitMarketSick()
        {
            _view.Sick();
            GoToExit();
        }

        public int GetId()
        {
            return this._model.id;
        }

        public bool InCheckoutPosition()
        {
            return _view.TargetReached;
        }


        public bool HasVisited(int zoneId)
        {
            // Tests the zone's bit in the visited mask. For example, a mask of 5 (binary 101) with
            // zoneId 4 gives 4, which means visited, while zoneId 2 gives 0. A zoneId of 0 is
            // never visited.
            return (this._model.visitedZonesORed & zoneId) > 0;
        }

        public void MarkHasVisited(int zoneId)
        {
            // OR sets the bit, so a zone marked twice stays visited. Zone IDs must be distinct bits.
            this._model.visitedZonesORed = this._model.visitedZonesORed | zoneId;
            // The total counts every call, including repeats, so it can exceed the number of
            // distinct bits set.
            this._model.totalVisitedZones++;
        }

        public GameObject Dispose()
        {
            // The view is torn down first, and its GameObject is returned for the caller to
            // dispose of.
            _view.Dispose();

            return _view.gameObject;
        }

        public void Tick(float deltaTime)
        {
            if (_currentState != null)
            {
                // The state updates before the view, so any target the state sets this frame is
                // visible to the view's tick.
                _currentState.Tick( deltaTime );
            }

            if (_view != null) _view.Tick(deltaTime);
        }

        public int GetZonesVisited()
        {
            return _model.totalVisitedZones;
        }

        internal void ExitMarket()
        {
            // A person with no car, such as a bus or tutorial arrival, leaves by the bridge.
            // Everyone else takes the parking exit.
            if(_model.car == null)
                EnterStatus(PeopleModel.eStatus.EXIT_BRIDGE);
            else
                EnterStatus(PeopleModel.eStatus.EXIT);
        }

        internal void GoToExit()
        {
            // Leaving starts with the walk toward parking. The exit states are reached later
            // through ExitMarket.
            EnterStatus(PeopleModel.eStatus.WAY_TO_PARKING);
        }

        internal void GoToCheckout()
        {
            EnterStatus(PeopleModel.eStatus.WAY_TO_CHECKOUT);
        }

        public void GoToWaitingZone()
        {
            EnterStatus(PeopleModel.eStatus.WAITING);
        }

        public void GoToWaitingWCZone()
        {
            EnterStatus(PeopleModel.eStatus.WAITING_WC);
        }

        public void EnterParking()
        {
            EnterStatus(PeopleModel.eStatus.PARKING);
        }

        public void EnterNoneState()
        {
            EnterStatus(PeopleModel.eStatus.NONE);
        }

        public double GetValue()
        {
            return _model.accumulatedCash;
        }


        public void EnterCheckout(CheckoutController checkoutController)
        {
            // The checkout is stored before entering the state, so the checkout state can read it
            // from the model on Enter.
            _model.checkoutController = checkoutController;
            EnterStatus(PeopleModel.eStatus.CHECKOUT);
        }

        public void SetPositionTarget(Vector3 targetPosition)
        {
            _model.targetPosition = targetPosition;
            _view.MoveToTargetPosition();
        }

        public PeopleModel GetModel()
        {
            return _model;
        }

        public void ComeToEmployee(EmployeeController employeeController, Vector3 generatorPosition)
        {
            _model.targetEmployee = employeeController;
            _model.targetPosition = generatorPosition;
            EnterStatus(PeopleModel.eStatus.WAY_TO_EMPLOYEE);
        }

        public void SetOnEmployee(EmployeeController employeeController, Vector3 generatorPosition)
        {
            _model.targetEmployee = employeeController;
            _model.targetPosition = generatorPosition;

            // The facing is computed from the old position before the teleport. The vertical part
            // is dropped, so the figure only turns around y. For example, from (0, 0, 0) toward
            // (3, 5, 4) it faces (0.6, 0, 0.8).
            Vector3 lookDirection = generatorPosition - _view.transform.position;
            lookDirection.y = 0;
            lookDirection.Normalize();

            _view.transform.forward = lookDirection;

            _view.TeleportToPosition(generatorPosition);
            EnterStatus(PeopleModel.eStatus.WAY_TO_EMPLOYEE);
        }

        public void ComeToWC(WCController wcController, Vector3 generatorPosition)
        {
            _model.targetWc = wcController;
            _model.targetPosition = generatorPosition;
            EnterStatus(PeopleModel.eStatus.WAY_TO_WC);
        }

        public void SetOnWC(WCController wcController, Vector3 generatorPosition)
        {
            _model.targetWc = wcController;
            _model.targetPosition = generatorPosition;

            Vector3 lookDirection = generatorPosition - _view.transform.position;
            lookDirection.y = 0;
            lookDirection.Normalize();

            _view.transform.forward = lookDirection;

            _view.TeleportToPosition(generatorPosition);
            EnterStatus(PeopleModel.eStatus.WAY_TO_WC);
        }

        public void SitOncabin(EmployeeController employeeController, Transform seat, Vector3 leaveCabinPosition, float waitTime)
        {
            _model.targetEmployee = employeeController;
            _model.targetPosition = seat.position;

            // The status stays unchanged during the jump. OnSitCompleted switches to
            // way-to-employee once the view reports the seat is reached.
            _view.JumpToPosition(seat, OnSitCompleted, waitTime);

            // Adds up to 0.3 units on x and z, so people leaving the same cabin do not all stop on
            // one spot.
            Vector3 random = new Vector3(Random.Range(-0.3f, 0.3f),0,Random.Range(-0.3f, 0.3f));
            this.leaveCabinPosition = leaveCabinPosition + random;
        }

        public void ForceTerminateSitOnCabin(Transform seat)
        {
            // Passes the same completion callback as the normal jump, so a forced finish still
            // ends in way-to-employee.
            _view.ForceTerminateJumpToPosition(seat, OnSitCompleted);
        }

        void OnSitCompleted(Transform seat)
        {
            EnterStatus(PeopleModel.eStatus.WAY_TO_EMPLOYEE);
        }

        /// <summary>
        /// Places the person and starts the move without changing the status.
        /// </summary>
        public void SetOnCheckout(Vector3 generatorPosition)
        {
            _model.targetPosition = generatorPosition;
            _view.TeleportToPosition(generatorPosition);
            _view.MoveToTargetPosition();
        }

        public void ComeToShop(GeneratorControllerBase generator, Vector3 queuePosition)
        {
            this._model.targetPosition = queuePosition;
            this._model.targetZone = generator;

            EnterStatus(PeopleModel.eStatus.WAY_TO_SHOP_QUEUE);
        }

        public void ComeToShopNow(GeneratorControllerBase generator, Vector3 queuePosition)
        {
            this._model.targetPosition = queuePosition;
            this._model.targetZone = generator;
            // Same as ComeToShop, except the view jumps to the queue spot instead of walking
            // there.
            _view.TeleportToPosition(queuePosition);

            EnterStatus(PeopleModel.eStatus.WAY_TO_SHOP_QUEUE);
        }

        public void ComeToToilet(ToiletController generator, Vector3 queuePosition)
        {
            this._model.targetPosition = queuePosition;
            // Only the target position changes. The model's target zone keeps whatever value it
            // had before.
            EnterStatus(PeopleModel.eStatus.WAY_TO_SHOP_QUEUE);
        }

        public void ComeToToiletNow(ToiletController generator, Vector3 queuePosition)
        {
            this._model.targetPosition = queuePosition;
            _view.TeleportToPosition(queuePosition);
            EnterStatus(PeopleModel.eStatus.WAY_TO_SHOP_QUEUE);
        }

        public void ComeToTicket(GeneratorControllerBase generator, GeneratorModel generatorModel, Vector3 ticketPosition)
        {
            this._model.targetPosition = ticketPosition;
            this._model.targetZone = generator;

            // The status changes first. The rest of the purchase runs only when the view reports
            // arrival at the ticket position.
            EnterStatus(PeopleModel.eStatus.WAY_TO_BUY_TICKETS);

            _view.MoveToTargetPosition(() =>
            {
                // On arrival, the attended-customer statistic for this generator goes up by 1. The
                // current production is added to market money and passed to the generator with
                // this person. The pay sound plays last.
                EnterStatus(PeopleModel.eStatus.BUYING_TICKETS);
                _marketSystem.AddToStatistic(Quests.QuestConstants.GetAttendedCustomerStatistic(generatorModel.id), 1d);
                var cashProduction = generatorModel.GetCurrentProduction();
                _marketSystem.AddMoneyAmount(cashProduction);
                generator.ComeToQueueFromTicket(this, cashProduction);
                _view.PlayPaySound();
            });
        }

        public void ShowPayPartickes(double amount)
        {
            _view.ShowPayInCheckoutFeedback(amount);
        }

        public bool IsArrivedToShopQueue()
        {
            // The cast depends on Initialize registering a PeopleStateWayToShop under this key.
            // The short-circuit ensures the flag is only read while that state is active.
            return _model.status == PeopleModel.eStatus.WAY_TO_SHOP_QUEUE && ((PeopleStateWayToShop)_states[PeopleModel.eStatus.WAY_TO_SHOP_QUEUE]).informedZone;
        }

        public void AddValue(double v)
        {
            this._model.accumulatedCash += v;
        }

        public void ExitFromZone()
        {
            // Goes back to the waiting status, the same one GoToWaitingZone enters.
            EnterStatus(PeopleModel.eStatus.WAITING);
        }

        public void ForceTerminateLeaveCabin()
        {
            // targetPosition holds the drop-off point that LeaveCabin stored, so the forced finish
            // ends at the same spot.
            _view.ForceTerminateLeaveCabin(_model.targetPosition, OnLeaveCabinComplete);
        }

        public void LeaveCabin(float waitTime, bool goToWc = false, EmployeeController employee = null)
        {
            _model.targetEmployee = employee;

            if (waitTime == 0)
            {
                // With no wait, the visual is reparented under the view right away instead of
                // after the view's leave sequence.
                _view.VisualObject.transform.parent = _view.transform;
            }
            _model.targetPosition = leaveCabinPosition;
            // Set before the view starts, so no status change can interrupt the leave sequence.
            this.leavingCabin = true;
            _view.LeaveCabin(waitTime, leaveCabinPosition, OnLeaveCabinComplete, goToWc);
        }

        private void OnLeaveCabinComplete(bool goToWc)
        {
            // The employee is notified first when one was passed. The flag is cleared before the
            // hand-off, so any status change that the wait-zone or WC routing triggers is
            // accepted.
            _model.targetEmployee?.CustomerLeaveCabin();
            this.leavingCabin = false;
            if (!goToWc)
            {
                _marketSystem.EnterWaitZone(_model.id);
            }
            else
            {
                _peopleSystem.GoToWaitingWCZone(_model.id);
            }
        }

        protected void EnterStatus(PeopleModel.eStatus newStatus)
        {
            // Requests made while leaving a cabin are dropped silently, not queued. Model fields
            // that a caller set beforehand still keep their new values.
            if (this.leavingCabin) return;
            // The old state exits before the model status changes, so its Exit still sees the
            // status it ran under. Re-entering the same status runs both Exit and Enter.
            if (_currentState != null ) _currentState.Exit();

            _model.status = newStatus;
            _currentState = _states[_model.status];
            _currentState.Enter();
        }

        public void PayInCheckout(double money)
        {
            _view.ShowPayInCheckoutFeedback(money);
        }

        public void GoToCheckoutAngry()
        {
            _view.ShowGoToCheckoutAngry();
        }

        public void TeleportToWaitZone()
        {
            _view.TeleportToPosition(_model.targetPosition);
            _view.MoveToTargetPosition();
        }

        public void ChangeManParentView()
        {
            // A null-guarded form of the reparent done in LeaveCabin. It puts the visual back
            // under the view's transform.
            if (_view != null && _view.VisualObject != null)
            {
                _view.VisualObject.transform.parent = _view.transform;
            }
        }

        /// <summary>
        /// Zenject factory. Create takes the model and view, and the container injects the
        /// remaining constructor arguments.
        /// </summary>
        public class Factory : Factory<PeopleModel, PeopleView, PeopleController>
        {

        }
    }

}
