// Stand-in for Zaltanix.UnitWalk (the maker's walking system): the component that walks one unit.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.UnitWalk
{
    /// <summary>
    /// Walks a transform through a list of waypoints in straight segments at speedForPath units per
    /// second, moved by the UnitWalkSystem job; callbacks go to the IUnitWalkEvents listener.
    /// </summary>
    public class UnitWalkController : MonoBehaviour
    {
        public float speedForPath = 1f;

        private UnitWalkSystem _system;
        private Transform _unit;
        private IUnitWalkEvents _listener;
        private readonly List<Vector3> _path = new List<Vector3>();
        private int _nextPoint;

        /// <summary>Changes whenever a path starts or the walk is stopped, so older callbacks are dropped.</summary>
        internal int PathVersion { get; private set; }

        /// <summary>
        /// Registers with the system. The game walks units without turning them (faceDirection false).
        /// </summary>
        public void Initialize(UnitWalkSystem system, Transform unit, IUnitWalkEvents listener, bool faceDirection)
        {
            _system = system;
            _unit = unit;
            _listener = listener;
            system.Register(this);
        }

        /// <summary>
        /// Starts walking the path; point 0 is the start, the unit walks from where it stands to
        /// point 1 and on. A path of fewer than two points completes at once.
        /// </summary>
        public void MoveWithPath(List<Vector3> path)
        {
            PathVersion++;
            _path.Clear();
            _path.AddRange(path);
            _nextPoint = 1;
            if (_path.Count < 2)
            {
                _nextPoint = _path.Count;
                _system.Queue(this, false, () => _listener.OnPathCompleted());
                return;
            }
            Vector3 direction = (_path[1] - _unit.position).normalized;
            _system.Queue(this, false, () => _listener.OnSegmentCompleted(direction));
        }

        /// <summary>Stops at once; callbacks of the interrupted path are not delivered.</summary>
        public void ForceStopWalk()
        {
            PathVersion++;
            _path.Clear();
            _nextPoint = 0;
        }

        /// <summary>
        /// Paths are straight: the result is the two points, delivered on the next ProcessEvents.
        /// </summary>
        public void CalculatePath(Vector3 startPoint, Vector3 endPoint, Action<List<Vector3>> onPathCalculationFinished)
        {
            var path = new List<Vector3> { startPoint, endPoint };
            _system.Queue(this, true, () => onPathCalculationFinished(path));
        }

        internal void Step(float deltaTime)
        {
            if (_nextPoint >= _path.Count || _unit == null)
            {
                return;
            }

            float distance = speedForPath * deltaTime;
            Vector3 position = _unit.position;
            while (_nextPoint < _path.Count)
            {
                Vector3 toPoint = _path[_nextPoint] - position;
                float length = toPoint.magnitude;
                if (length > distance)
                {
                    position += toPoint / length * distance;
                    break;
                }

                position = _path[_nextPoint];
                distance -= length;
                _nextPoint++;
                if (_nextPoint < _path.Count)
                {
                    Vector3 direction = (_path[_nextPoint] - position).normalized;
                    _system.Queue(this, false, () => _listener.OnSegmentCompleted(direction));
                }
                else
                {
                    _system.Queue(this, false, () => _listener.OnPathCompleted());
                }
            }

            _unit.position = position;
        }
    }
}
