/*
 * Drives the visible body of one market customer by forwarding walk requests to the Man component:
 * from parking or the bus stop, to any target, and out to the car or off the map. Arrival is
 * written into the shared PeopleModel through TargetReached and hasArrivedToZone, which the people
 * states poll. Each walk first pushes the current MovementSpeed into Man. Initialize must run
 * first, because most members read _model or the initialized Man. Seating in a cabin and leaving
 * it can be delayed by coroutines, and the ForceTerminate methods can complete them at once.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using Zenject;
using Sirenix.OdinInspector;
using Zaltanix.UnitWalk;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Analytics;

namespace Zaltanix.IdleMarket.People
{
    public class PeopleView : MonoBehaviour
    {
        /// <summary>
        /// Compared against a squared distance on the XZ plane, so points within 0.1 units
        /// horizontally count as the same spot, whatever their height.
        /// </summary>
        private const float DISTANCE_TO_DIFFERENTIATE = .01f;
        
        /// <summary>
        /// Filled by Zenject injection, not the Inspector.
        /// </summary>
        [Inject] 
        protected Market.MarketSystem _marketSystem;
        [Inject] 
        private UnitWalkSystem _unitWalkSystem;
        [Inject] 
        private AudioSystem _audioSystem;
        [Inject] 
        private PeopleSystem _peopleSystem;
        [Inject] 
        private IAnalyticsProvider _analyticsProvider;
        [Inject]
        protected zaltanix.corebase.IGameStaticModel StaticModel { get; private set; }
        [Inject]
        private PremiumResearch.PremiumResearchRuntimeModel _premiumResearchRuntimeModel;
        public System.Action OnSitOnTable;
        public System.Action OnLeaveTable;
        protected PeopleModel _model;
        /// <summary>
        /// Cast on every access. A null configuration passes through as null, which MovementSpeed
        /// handles; a configuration of another type throws.
        /// </summary>
        private Model.MarketConfigurationStaticModel _config => (Model.MarketConfigurationStaticModel)StaticModel.GetConfiguration();
        /// <summary>
        /// Stored in the model, so the states reading the model and this view share one value.
        /// </summary>
        [ReadOnly] 
        public bool TargetReached
        {
            get => _model.targetReached;
            set => _model.targetReached = value;
        }
        
        /// <summary>
        /// Set only when a walk to the car or off the map ends. Both exit methods clear it first.
        /// </summary>
        [ReadOnly] 
        public bool hasArrivedToZone
        {
            get => _model.hasArrivedToZone;
            set => _model.hasArrivedToZone = value;
        }
        
        [Header("Parameters")]
        [SerializeField] private float _minClientSpawnTime = 0.1f;
        [SerializeField] private float _maxClientSpawnTime = 0.1f;

        /// <summary>
        /// Falls back to 2.5 units per second when no configuration is available. The clients'
        /// speed research multiplies it.
        /// </summary>
        public float MovementSpeed => (_config == null ? 2.5f : _config.clientSpeed) * _premiumResearchRuntimeModel.peopleSpeedMultiplier;
        
        [Header("References")] 
        [SerializeField] protected Man _man;
        [SerializeField] protected Transform _visualMan;
        [SerializeField] protected PeopleParticleController _peopleParticleController;
        
        [Header("Fx")]
        [SerializeField] AudioClip[] _paySounds;
        [SerializeField] AudioSource _audio;
        public Vector3 VisualWorldPosition => _visualMan.position;
        public GameObject VisualObject
        {
            get
            {
                return _visualMan != null ? _visualMan.gameObject : null;
            }
        }
        private int _parkingSlotIndex => _model.parkingSlot;
        public int Id => _model.id;
        public bool IsVIP => _model.isVIP;
        /// <summary>
        /// Uses Unity's near-exact Vector3 equality on all three axes, which is much stricter than
        /// the 0.1-unit XZ tolerance in MoveToTargetPosition.
        /// </summary>
        public bool IsInTargetPosition => _man.transform.position == _model.targetPosition;
        /// <summary>
        /// Cleared on Initialize and when a walk to the market entry or from the bus ends.
        /// </summary>
        protected bool goingToParking;

        /// <summary>
        /// Resets per-use state and randomizes the look, so a view can be reused for a new model.
        /// The body ends hidden until it is spawned.
        /// </summary>
        public virtual void Initialize(PeopleModel model)
        {
            goingToParking = false;
            _model = model;
            _man.Initialize();
            _man.RandomizeVisuals();
            _peopleParticleController.Initialize();
            Hide();
        }

        public void Dispose()
        {
            _peopleParticleController.Dispose();
            _man.Dispose();
        }

        public void Tick(float deltaTime)
        {
        }

        /// <summary>
        /// Kills running tweens and clears hasArrivedToZone before walking, so a true value left by
        /// an earlier walk cannot end the exit at once.
        /// </summary>
        public virtual void ExitMarket()
        {
            CancelPersonAnimation();
            hasArrivedToZone = false;
            WalkToCar();
        }

        public virtual void ExitWalkingOutOfMap()
        {
            CancelPersonAnimation();
            hasArrivedToZone = false;
            WalkOutOfMap();
        }


        private void OnPersonFinishesPath(Man person)
        {
            TargetReached = true;
        }

        private void WalkOutOfMap()
        {
            // Once walkingOut is set, a path result from an earlier MoveToTargetPosition is
            // dropped when it arrives.
            _model.walkingOut = true;
            OnWalkTaskStarted();
            _man.WalkOutOfMap(OnWalkOutOfMapFinished);
        }

        protected virtual void WalkToCar()
        {
            _model.walkingOut = true;
            OnWalkTaskStarted();
            // Underground parking is checked first, so a VIP whose car is underground walks there,
            // not to the VIP car. All other cases use the model's parking slot.
            if (_model.IsCarParkedUnderground)
            {
                _man.WalkToCarInUndergroundParking(OnWalkToCarFinished);
            }else if(_model.isVIP)
            {
                _man.WalkToVIPCar(OnWalkToCarFinished);
            }
            else
            {
                _man.WalkToCarInParking(_parkingSlotIndex, OnWalkToCarFinished);
            }
        }

        private void OnWalkToCarFinished(Man man)
        {
            Hide();
            TargetReached = true;
            hasArrivedToZone = true;
        }
        
        /// <summary>
        /// Public with an optional Man, so callers can also end a walk-out directly.
        /// </summary>
        public void OnWalkOutOfMapFinished(Man man = null)
        {
            Hide();
            TargetReached = true;
            hasArrivedToZone = true;
        }
        
        public void Angry()
        {
            _peopleParticleController.PlayParticle(PeopleParticleController.ANGRY_FX);
        }

        public void Sick()
        {
            _peopleParticleController.PlayParticle(PeopleParticleController.SICK_FX);
        }

        private void OnGoToQueueSlotFinished()
        {

        }

        /// <summary>
        /// Distinguishes only underground parking from a slot; there is no VIP branch here.
        /// TargetReached is set before the caller's onFinished runs.
        /// </summary>
        public void GoToMarketSidewalk(Action onFinished = null)
        {
            OnWalkTaskStarted();

            if (_model.IsCarParkedUnderground)
            {
                _man.WalkFromUndergroundParkingToMarketEntry((person) =>
                {
                    OnPersonFinishesPath(person);
                    goingToParking = false;
                    onFinished?.Invoke();
                });
            }
            else
            {
                _man.WalkFromParkingToMarketEntry(_parkingSlotIndex, (person) =>
                {
                    OnPersonFinishesPath(person);
                    goingToParking = false;
                    onFinished?.Invoke();
                });
            }
        }

        /// <summary>
        /// Speed is copied at the start of a walk, so a changed research multiplier applies from
        /// the next walk.
        /// </summary>
        private void OnWalkTaskStarted()
        {
            _man.MovementSpeed = MovementSpeed;
        }

        public void GoFromBusToMarket(Action onFinished = null)
        {
            OnWalkTaskStarted();

            _man.WalkFromBusStopToMarket((person) =>
            {
                OnPersonFinishesPath(person);
                goingToParking = false;
                onFinished?.Invoke();
            });
        }

        private System.Action _onPathCompletedFunction;

        /// <summary>
        /// Stops any running walk, then either marks the target reached or requests a path. For
        /// example, at (1,0,1) with target (1.05,5,1.05) the squared XZ gap is 0.005, which is
        /// under 0.01, so it counts as reached. Any exception is sent as a warning analytics event
        /// that records whether _man or _model was null, and is not rethrown.
        /// </summary>
        public void MoveToTargetPosition(Action onFinished = null)
        {
            try
            {
                if (!_man.HasFinishedPath)
                {
                    _man.StopWalking();
                }

                Vector2 currentPos = new Vector2(_man.transform.position.x, _man.transform.position.z);
                Vector2 targetPos = new Vector2(_model.targetPosition.x, _model.targetPosition.z);

                if (Vector2.SqrMagnitude(currentPos - targetPos) < DISTANCE_TO_DIFFERENTIATE)
                {
                    TargetReached = true;
                    _man.StopWalking();
                }
                else
                {
                    OnWalkTaskStarted();
                    TargetReached = false;
                    
                    _man.CalculatePath(_man.transform.position, _model.targetPosition, path =>
                    {
                        // A path that arrives after an exit walk has begun is ignored, so it
                        // cannot steer the person back.
                        if(_model.walkingOut)
                            return;
                        OnPathCalculationCompleted(path, onFinished);
                    });
                }
            }
            catch (Exception e)
            {
                _analyticsProvider.SendEvent(new ErrorEvent("CATCH", ErrorEvent.ESeverity.WARNING, "PeopleView::MoveToTargetPosition null -> NULL _man=" + (_man == null ? "Yes" : "No")
                + "NULL _model=" + (_model == null ? "Yes" : "No Exception " + e.ToString())));
            }
        }

        /// <summary>
        /// Re-checks the distance when the path is delivered, since the body may have moved after
        /// the request.
        /// </summary>
        private void OnPathCalculationCompleted(System.Collections.Generic.List<Vector3> path, Action onFinished = null)
        {
            TargetReached = false;
            Vector2 currentPos = new Vector2(_man.transform.position.x, _man.transform.position.z);
            Vector2 targetPos = new Vector2(_model.targetPosition.x, _model.targetPosition.z);

            if (Vector2.SqrMagnitude(currentPos - targetPos) < DISTANCE_TO_DIFFERENTIATE)
            {
                TargetReached = true;
                _man.StopWalking();
                return;
            }
            
            // onFinished runs after TargetReached is set, so it can rely on the flag.
            _man.MoveThrough(path, (person) =>
            {
                OnPersonFinishesPath(person);
                TargetReached = true;
                onFinished?.Invoke();
            });
        }

        /// <summary>
        /// Underground cars take priority over the slot index, matching the walk methods.
        /// </summary>
        public virtual void SpawnPerson()
        {
            if(_model.IsCarParkedUnderground)
            {
                SpawnAt(_marketSystem.parkingController.GetUndergroundStartManPosition());
                return;
            }
            
            var position = _marketSystem.parkingController.GetSlotStartManPosition(_model.parkingSlot);
            SpawnAt(position);
        }

        /// <summary>
        /// Places _visualMan directly. No walk starts and TargetReached is left unchanged.
        /// </summary>
        public void SpawnAt(Vector3 point)
        {
            _visualMan.gameObject.SetActive(true);
            _visualMan.position = point;
        }
        
        public void CancelPersonAnimation()
        {
            // Passing false kills the tweens without completing them, so the body stays where the
            // tween left it.
            _man.transform.DOKill(false);
        }

        public void Hide()
        {
            _man.StopWalking();
            _man.gameObject.SetActive(false);
        }

        public void ShowPayInCheckoutFeedback(double amount)
        {
            // The integer Random.Range excludes its upper bound, so each index from 0 to Length-1
            // can be picked.
            _audio.PlayOneShot(_paySounds[UnityEngine.Random.Range(0, _paySounds.Length)]);
            _peopleParticleController.PlayParticle(PeopleParticleController.PAY_FX);
        }
        public void PlayPaySound()
        {

            // Range(0,100) yields 0 to 99, and the test is <= 5. So 6 of 100 values, about 6%,
            // pick the happy clip set.
            string clipPrefix = UnityEngine.Random.Range(0, 100) <= 5 ? "happy_client_": "cash_register_";
            // Yields 1 to 4, giving names such as cash_register_1 up to cash_register_4.
            int randomNum = UnityEngine.Random.Range(1,5);
            string finalName = clipPrefix+randomNum;
            AudioClip clip = _audioSystem.FindClip(finalName,AudioSystem.ECategory.UI);
            _audio.PlayOneShot(clip);
            _peopleParticleController.PlayParticle(PeopleParticleController.PAY_FX);
        }
        public void ShowGoToCheckoutAngry()
        {
            _peopleParticleController.PlayParticle(PeopleParticleController.ANGRY_OF_WAITING_FX);
        }

        private float CalculateTotalDistance(Vector3[] path)
        {
            float totalDistance = Vector3.Distance(_man.transform.position, path[0]);
            for (int i = 0; i < path.Length - 1; i++)
            {
                totalDistance += Vector3.Distance(path[i], path[i + 1]);
            }

            return totalDistance;
        }
        
        public void TeleportToPosition(Vector3 position)
        {
            _man.StopWalking();
            // Lifted 0.1 units above the given point. TargetReached is set because no walk
            // follows.
            position.y += 0.1f;
            _man.transform.position = position;
            TargetReached = true;
        }

        /// <summary>
        /// Keeps the coroutine handle so ForceTerminateJumpToPosition can stop it and seat the
        /// person at once.
        /// </summary>
        public void JumpToPosition(Transform seat, System.Action<Transform> callback, float waitTime)
        {
            _man.StopWalking();
            waitAndJumpCoroutine = StartCoroutine(WaitAndJump(seat, callback,  waitTime));
        }

        private Coroutine waitAndJumpCoroutine;
        private Coroutine _leaveCabinCorutine;
        /// <summary>
        /// Does nothing after the jump has finished, since the coroutine clears its handle.
        /// Otherwise it runs the same seating and employee notification right away.
        /// </summary>
        public void ForceTerminateJumpToPosition(Transform seat, Action<Transform> callback)
        {
            if (waitAndJumpCoroutine != null) {
                StopCoroutine(waitAndJumpCoroutine);
                waitAndJumpCoroutine = null;
                SetInSeat(seat, callback);
                _model.targetEmployee?.CustomerArrivedToSeat();
            }
        }
        private IEnumerator WaitAndJump(Transform seat, System.Action<Transform> callback,  float waitTime)
        {
            // Splits the wait so the particle plays 0.1 s before the seat change. With waitTime 2,
            // it fires at 1.9 s and the person is seated at 2 s.
            yield return new WaitForSeconds(waitTime - 0.1f);
            _peopleParticleController.PlayParticle(PeopleParticleController.RESPAWN_FROM_CABIN_FX);
            yield return new WaitForSeconds(0.1f);

            // A missing or destroyed seat skips the seating, but the target employee is still
            // notified.
            if (seat != null) {
                SetInSeat(seat, callback);
            }

            _model.targetEmployee?.CustomerArrivedToSeat();
            waitAndJumpCoroutine = null;
        }
        /// <summary>
        /// Parents the body to the seat at local origin, facing the seat's forward, so it moves
        /// with the seat. The callback must not be null and receives the seat.
        /// </summary>
        private void SetInSeat(Transform seat, Action<Transform> callback)
        {
            _man.StopWalking();
            _man.transform.parent = seat;
            _man.transform.forward = seat.forward;
            _man.transform.localPosition = Vector3.zero;
            _peopleParticleController.Dispose();
            TargetReached = true;
            callback.Invoke(seat);
        }

        /// <summary>
        /// Acts only while a delayed leave is pending. DoLeaveCabin gets its default goToWc, so the
        /// callback receives false whatever the pending call passed.
        /// </summary>
        public void ForceTerminateLeaveCabin(Vector3 leaveCabinPosition, Action<bool> callback)
        {
            if (_leaveCabinCorutine != null) {
                StopCoroutine(_leaveCabinCorutine);
                _leaveCabinCorutine = null;
                DoLeaveCabin(leaveCabinPosition, callback);
            }
        }
        /// <summary>
        /// A positive waitTime delays the exit with a coroutine that can be cut short. Zero or a
        /// negative value leaves at once.
        /// </summary>
        public void LeaveCabin(float waitTime, Vector3 leaveCabinPosition, Action<bool> callback , bool goToWc = false)
        {
            if (_man != null)
            {
                _man.StopWalking();
                
                if (waitTime > 0)
                {
                    _leaveCabinCorutine = StartCoroutine(WaitAndLeaveCabin(waitTime, leaveCabinPosition, callback, goToWc));
                }
                else
                {
                    DoLeaveCabin(leaveCabinPosition, callback, goToWc);
                }
            }
            else
            {
                Debug.LogError("Man was null on LeaveCabin");
            }
        }
        private IEnumerator WaitAndLeaveCabin(float waitTime, Vector3 leaveCabinPosition, Action<bool> callback , bool goToWc = false)
        {
            yield return new WaitForSeconds(waitTime);
            DoLeaveCabin(leaveCabinPosition, callback, goToWc);
            _leaveCabinCorutine = null;
        }
        private void DoLeaveCabin(Vector3 leaveCabinPosition, Action<bool> callback , bool goToWc = false)
        {
            if (_man != null)
            {
                // Reparents under this view, which undoes SetInSeat, before moving to the world
                // position. Rotation is reset after the callback runs, so the callback still sees
                // the seated rotation.
                _man.transform.parent = transform;
                _man.transform.position = leaveCabinPosition;
                _peopleParticleController.PlayParticle(PeopleParticleController.RESPAWN_FROM_CABIN_FX);
                callback.Invoke(goToWc);
                _man.transform.rotation = Quaternion.identity;
            }
            else
            {
                Debug.LogError("Man was null on WaitAndLeaveCabin");
            }
        }

        public Vector3 GetManWorldPosition()
        {
            return _man.transform.position;
        }

        public void StopWalking()
        {
            _man.StopWalking();
        }
    }
}
