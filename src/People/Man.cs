/*
 * Drives one walking customer figure. It picks a random mesh and size, builds waypoint lists
 * toward the market, parking, bus and exit points, and hands them to the walk controller.
 * MoveThrough is the shared path for every walk: it copies the list, shifts waypoints for follower
 * slots 1 to 3 using the index field, switches to the walk clip and stores one finish callback.
 * The walk controller reports back through OnSegmentCompleted, which tweens the facing toward the
 * next leg, and through OnPathCompleted, which switches to idle and fires the callback. Initialize
 * must run before any walk, because it sets up the walk controller and the clip speeds.
 */
using System;
using System.Collections.Generic;
using Zaltanix.UnitWalk;
using UnityEngine;
using Zenject;
using DG.Tweening;
using Zaltanix.Core.Analytics;
using Zaltanix.IdleMarket.Market;

namespace Zaltanix.IdleMarket.People
{
    public class Man : MonoBehaviour, IUnitWalkEvents
    {
        [Header("Parameters")]
        [SerializeField] float _minMovementSpeed = 5f;
        /// <summary>
        /// Besides the walk speed, the min and max bounds set the animation playback rate in
        /// Initialize. When the two are equal, clips play at speed 1.
        /// </summary>
        [SerializeField] float _maxMovementSpeed = 5.5f;
        /// <summary>
        /// Each axis range is sampled independently in SelectRandomSize. The x value is reused for
        /// z.
        /// </summary>
        [SerializeField] Vector2 _minSize = Vector2.one;
        [SerializeField] Vector2 _maxSize = Vector2.one;

        /// <summary>
        /// Follower slot used by AddRandomness. Values 1, 2 and 3 offset the waypoints, and any
        /// other value leaves the path as given.
        /// </summary>
        [HideInInspector] public int index;

        [Header("References")]
        [SerializeField] private Animation _animation;
        [SerializeField] private AnimationClip _idleClip;
        [SerializeField] private AnimationClip _walkClip;
        [SerializeField] private MeshFilter _meshFilter;
        [SerializeField] private UnitWalkController _walkController;

        [Header("Resources")]
        [SerializeField] Mesh[] _visualMeshes;

        /// <summary>
        /// Captured in Initialize so that ResetToParent can restore the original hierarchy after
        /// the figure has been reparented. It stays null if Initialize returned early.
        /// </summary>
        Transform parentTransform;

        [Inject] private UnitWalkSystem _unitWalkSystem;
        [Inject] private MarketSystem _marketSystem;
        [Inject] private IAnalyticsProvider _analyticsProvider;

        private Action<Man> _onPathFinished;
        /// <summary>
        /// LeanTween id of the turning tween started in OnSegmentCompleted. A value of -1 means no
        /// tween has been started yet.
        /// </summary>
        private int _lastTween = -1;
        private Tweener _lastDoLookAt;

        /// <summary>
        /// Reads and writes the walk controller's path speed directly, so the value takes effect on
        /// the controller's current or next path.
        /// </summary>
        public float MovementSpeed { get => _walkController.speedForPath; set => _walkController.speedForPath = value; }
        /// <summary>
        /// False from the start of MoveThrough until OnPathCompleted or StopWalking sets it.
        /// </summary>
        public bool HasFinishedPath { get; private set; }
        public bool IsMoving
        {
            // Reports true while the walk clip is the assigned one.
            get => _animation.clip == _walkClip;
            // The clip is assigned as well as played, so the getter above reflects the new mode.
            // Each switch stops all other clips.
            set
            {
                if (_animation != null)
                {
                    if (value)
                    {
                        _animation.clip = _walkClip;
                        _animation.Play(_walkClip.name, PlayMode.StopAll);
                    }
                    else
                    {
                        _animation.clip = _idleClip;
                        _animation.Play(_idleClip.name, PlayMode.StopAll);
                    }
                }
            }
        }

        /// <summary>
        /// Holds one callback at a time; MoveThrough overwrites it and OnPathCompleted clears it
        /// before invoking.
        /// </summary>
        private Action<Man> OnPathFinished { get => _onPathFinished; set => _onPathFinished = value; }
        
        public void ResetToParent()
        {
            transform.parent = parentTransform;
        }

        public void Initialize()
        {
            // Without the walk system the walk controller cannot be initialized. A fatal analytics
            // event is sent and the rest of setup, including capturing the parent, is skipped.
            if (_unitWalkSystem == null)
            {
                _analyticsProvider.SendEvent(new ErrorEvent("ERROR", ErrorEvent.ESeverity.Fatal, "_unitWalkSystem NULL at Man::Initialize"));
                return;
            }

            parentTransform = transform.parent;

            float randomSpeed = UnityEngine.Random.Range(_minMovementSpeed, _maxMovementSpeed);

            _walkController.speedForPath = _maxMovementSpeed;
            _walkController.Initialize(_unitWalkSystem, transform, this, false);

            float animSpeed = 1;
            // Maps the sampled speed linearly onto a playback rate of 0.8 to 1.2. For example,
            // with min 5, max 5.5 and sample 5.25 the fraction is 0.5, which gives a rate of 1.0.
            // The equality check avoids dividing by zero.
            if (_minMovementSpeed != _maxMovementSpeed) animSpeed = Mathf.Lerp(0.8f, 1.2f, (randomSpeed - _minMovementSpeed) / (_maxMovementSpeed - _minMovementSpeed));

            AnimationState animationWalk = _animation[_walkClip.name];
            AnimationState animationIdle = _animation[_idleClip.name];

            // The state lookups can return null when the Animation component has no clip with that
            // name. The checks skip those states instead of failing.
            if (animationWalk != null) animationWalk.speed = animSpeed;
            if (animationIdle != null) animationIdle.speed = animSpeed;
        }

        public void Dispose()
        {
            // Cancels the turning tweens, since they are created against this gameObject.
            LeanTween.cancel(gameObject);
        }

        public void OnPathCompleted()
        {
            HasFinishedPath = true;
            IsMoving = false;
            // The callback is cleared before it runs, so a callback that starts a new MoveThrough
            // keeps the new walk's own callback.
            Action<Man> onPathFinished = OnPathFinished;
            OnPathFinished = null;
            onPathFinished?.Invoke(this);
        }

        public void OnSegmentCompleted(Vector3 newDirection)
        {
            if (transform != null)
            {
                newDirection.y = 0;
                // Cancels an unfinished turn so that two tweens never fight over the rotation when
                // segments complete quickly.
                if (_lastTween != -1 && LeanTween.isTweening(_lastTween)) LeanTween.cancel(_lastTween);

                Vector3 newPosition = transform.position + newDirection;

                // Turning only happens for a non-zero direction and when the target point is
                // farther than about 0.32 units (the square root of 0.1) from the world origin.
                if (newDirection != Vector3.zero && newPosition.sqrMagnitude > 0.1f)
                {
                    // Over 0.2 s, moves a look target from one unit in front of the figure to the
                    // next leg's point. The figure keeps looking at that moving target, which
                    // gives a smooth turn.
                    _lastTween = LeanTween
                        .value(gameObject, transform.position + transform.forward, newPosition, 0.2f)
                        .setOnUpdate((Vector3 lookValue) =>
                        {
                            if (transform != null)
                            {
                                transform.LookAt(lookValue);
                                // Keeps only the yaw, so LookAt never tilts the figure up or down.
                                transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
                            }
                        })
                    .id;
                }
            }
        }

        public void RandomizeVisuals()
        {
            // The integer overload excludes the upper bound, so every mesh index from 0 to Length
            // - 1 can be chosen.
            int randomVisualIndex = UnityEngine.Random.Range(0, _visualMeshes.Length);
            Mesh randomMesh = _visualMeshes[randomVisualIndex];
            _meshFilter.mesh = randomMesh;

            transform.localScale = SelectRandomSize();
        }

        Vector3 SelectRandomSize()
        {
            float randomX = UnityEngine.Random.Range(_minSize.x, _maxSize.x);
            float randomY = UnityEngine.Random.Range(_minSize.y, _maxSize.y);

            // Uses the same value for x and z, so the footprint stays square while the height
            // varies separately. For example, a sample of x = 1.1 and y = 0.9 gives a scale of
            // (1.1, 0.9, 1.1).
            return new Vector3(randomX, randomY, randomX);
        }

        public void CalculatePath(Vector3 startPoint, Vector3 endPoint, Action<List<Vector3>> onPathCalculationFinished)
        {
            _walkController.CalculatePath(startPoint, endPoint, onPathCalculationFinished);
        }

        public void StopWalking()
        {
            // Stops the controller and marks the walk as finished. The stored finish callback is
            // not invoked here.
            _walkController.ForceStopWalk();
            HasFinishedPath = true;
            IsMoving = false;
        }

        public void WalkOutOfMap(Action<Man> onFinished = null)
        {
            // Every walk helper seeds its path with the current position before adding the route
            // points. The controller therefore walks from where the figure stands.
            List<Vector3> path = new List<Vector3> { transform.position };
            foreach (Transform point in _marketSystem.View.BusOnFootExitPath)
            {
                path.Add(point.position);
            }

            MoveThrough(path, onFinished);
        }

        public void WalkToCarInUndergroundParking(Action<Man> onFinished = null)
        {
            List<Vector3> path = new List<Vector3> { transform.position };
            path.AddRange(_marketSystem.parkingController.CreatePathToMoveFromMarketToUndergroundParking());

            MoveThrough(path, onFinished);
        }

        public void WalkToCarInParking(int slotIndex, Action<Man> onFinished = null)
        {
            List<Vector3> path = new List<Vector3> { transform.position };
            path.AddRange(_marketSystem.parkingController.CreatePathFromMarketToSlot(slotIndex));

            MoveThrough(path, onFinished);
        }

        public void WalkToVIPCar(Action<Man> onFinished = null)
        {
            List<Vector3> path = new List<Vector3> { transform.position };
            path.AddRange(_marketSystem.parkingController.CreatePathFromMarketToVIPCar());

            MoveThrough(path, onFinished);
        }

        public void WalkFromParkingToMarketEntry(int slotIndex, Action<Man> onFinished = null)
        {
            List<Vector3> path = new List<Vector3> { transform.position };
            path.AddRange(_marketSystem.parkingController.CreatePathFromSlotToMarket(slotIndex));

            MoveThrough(path, onFinished);
        }

        public void WalkFromUndergroundParkingToMarketEntry(Action<Man> onFinished = null)
        {
            List<Vector3> path = new List<Vector3> { transform.position };
            path.AddRange(_marketSystem.parkingController.CreatePathToMoveFromUndergroundToMarket());

            MoveThrough(path, onFinished);
        }

        public void WalkFromBusStopToMarket(Action<Man> onFinished = null)
        {
            List<Vector3> path = new List<Vector3> { transform.position };
            foreach (Transform point in _marketSystem.View.BusOnFootEntryPath)
            {
                path.Add(point.position);
            }

            MoveThrough(path, onFinished);
        }

        public void MoveThrough(List<Vector3> path, Action<Man> onFinished = null)
        {
            // Works on a copy, so the caller's list is left untouched by the follower offsets.
            List<Vector3> pathWithRandomness = new List<Vector3>(path);
            AddRandomness(pathWithRandomness, index);

            HasFinishedPath = false;
            IsMoving = true;
            // Replaces any callback still pending from an earlier walk that ended through
            // StopWalking.
            OnPathFinished = onFinished;

            _walkController.MoveWithPath(pathWithRandomness);
        }

        public Sequence Jump(Vector3 point, Vector3 lookDirection)
        {
            var sequence = DOTween.Sequence();

            // A zero look direction returns an empty sequence: the figure does not stop, jump or
            // turn.
            if (lookDirection == Vector3.zero)
                return sequence;

            var endLookRotation = Quaternion.LookRotation(lookDirection).eulerAngles;
            // Walking is stopped as part of playing the sequence, not when it is built. The jump
            // and the rotation then run together for 0.5 s, with a height of 1 and a single hop.
            sequence.AppendCallback(() => { StopWalking(); });
            sequence.Append(transform.DOJump(point, 1, 1, 0.5f));
            sequence.Join(transform.DORotate(endLookRotation, 0.5f));

            return sequence;
        }

        public void Teleport(Vector3 point)
        {
            // Stops the walk first so the controller does not keep moving the figure after it is
            // placed.
            StopWalking();
            transform.position = point;
        }

        public void Teleport(Vector3 point, Vector3 lookDirection)
        {
            StopWalking();
            transform.position = point;
            if (lookDirection != Vector3.zero)
                transform.rotation = Quaternion.LookRotation(lookDirection);
        }

        private List<Vector3> AddRandomness(List<Vector3> path, int index)
        {
            // A path with fewer than two points has no waypoint beyond the start to offset.
            if (path.Count < 2) return path;

            switch (index)
            {
                case 1:AddRandomnessForFirstFollower(path);break;
                case 2:AddRandomnessForSecondFollower(path);break;
                case 3:AddRandomnessForThirdFollower(path);break;
            }

            // Slot offsets never touch index 0, but the start point is still reset to the current
            // position. Even a caller-built path therefore begins exactly where the figure stands.
            path[0] = transform.position;

            return path;
        }

        /// <summary>
        /// Public entry point for the same per-slot offsets used on paths. Any followerID other
        /// than 1 to 3 returns the point unchanged.
        /// </summary>
        public static Vector3 CalculateRandomPointForFollower(int followerID, Vector3 point)
        {
            switch (followerID)
            {
                case 1:
                    point = CalculateRandomPointForFirstFollower(point);
                    break;
                case 2:
                    point = CalculateRandomPointForSecondFollower(point);
                    break;
                case 3:
                    point = CalculateRandomPointForThirdFollower(point);
                    break;
            }

            return point;
        }

        static Vector3 CalculateRandomPointForFirstFollower(Vector3 point)
        {
            // With equal bounds the length is always 0.5, so slot 1 lands 0.5 right and 0.5 back.
            // For example, (10, 0, 10) becomes (10.5, 0, 9.5).
            float length = GetRandom(0.5f,0.5f);
            float x = length;
            float y = 0;
            float z = -length;

            Vector3 followerPoint = new Vector3(x, y, z);

            return point + followerPoint;
        }
        static Vector3 CalculateRandomPointForSecondFollower(Vector3 point)
        {
            // Slot 2 mirrors slot 1: the point moves 0.5 left and 0.5 back.
            float length = GetRandom(0.5f, 0.5f);
            float x = -length;
            float y = 0;
            float z = -length;

            Vector3 followerPoint = new Vector3(x, y, z);

            return point + followerPoint;
        }
        static Vector3 CalculateRandomPointForThirdFollower(Vector3 point)
        {
            // Slot 3 stays centered on x and moves one full unit back, behind the other two slots.
            float length = GetRandom(1f, 1f);
            float x = 0;
            float y = 0;
            float z = -length;

            Vector3 followerPoint = new Vector3(x, y, z);

            return point + followerPoint;
        }

        static List<Vector3> AddRandomnessForFirstFollower(List<Vector3> path)
        {
            // Starts at 1 so the start point keeps its value. Each later waypoint is shifted by
            // the same slot offset.
            for (int i = 1; i < path.Count; i++)
            {
                path[i] = CalculateRandomPointForFirstFollower(path[i]);
            }

            return path;
        }

        static List<Vector3> AddRandomnessForSecondFollower(List<Vector3> path)
        {
            for (int i = 1; i < path.Count; i++)
            {
                path[i] = CalculateRandomPointForSecondFollower(path[i]);
            }

            return path;
        }

        static List<Vector3> AddRandomnessForThirdFollower(List<Vector3> path)
        {
            for (int i = 1; i < path.Count; i++)
            {
                path[i] = CalculateRandomPointForThirdFollower(path[i]);
            }

            return path;
        }
        private static float GetRandom(float minRange, float maxRange)
        {
            return UnityEngine.Random.Range(minRange, maxRange);
        }
    }
}
