// Stand-in for Zaltanix.UnitWalk (the maker's walking system): units follow waypoint paths in a per-frame job.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zaltanix.UnitWalk
{
    /// <summary>
    /// Receives a walking unit's callbacks, delivered by UnitWalkSystem.ProcessEvents.
    /// </summary>
    public interface IUnitWalkEvents
    {
        /// <summary>A waypoint was reached (or a path started); the direction of the next segment.</summary>
        void OnSegmentCompleted(Vector3 newDirection);

        /// <summary>The last waypoint was reached.</summary>
        void OnPathCompleted();
    }

    /// <summary>
    /// Moves every registered unit along its path once per frame (StartJob) and queues the callbacks;
    /// ProcessEvents delivers them on the next frame, after EndJob, like a finished job's results.
    /// </summary>
    public class UnitWalkSystem
    {
        private class PendingEvent
        {
            public UnitWalkController Unit;
            public int PathVersion;
            public bool AnyPath;
            public Action Callback;
        }

        private readonly List<UnitWalkController> _units = new List<UnitWalkController>();
        private List<PendingEvent> _events = new List<PendingEvent>();
        private bool _finished;

        public void Initialize(float time)
        {
            _finished = false;
        }

        /// <summary>
        /// Moves each walking unit by its speed times deltaTime along its path.
        /// </summary>
        public void StartJob(float deltaTime)
        {
            if (_finished)
            {
                return;
            }
            _units.RemoveAll(unit => unit == null);
            foreach (var unit in _units.ToArray())
            {
                unit.Step(deltaTime);
            }
        }

        /// <summary>
        /// Completes the running job (the job is done within StartJob). False once the system is
        /// finished, so no further events or jobs should run.
        /// </summary>
        public bool EndJob(bool force = false)
        {
            return !_finished;
        }

        /// <summary>
        /// Delivers the queued callbacks in order; those of a unit that was destroyed, stopped or
        /// sent on another path since are dropped.
        /// </summary>
        public void ProcessEvents()
        {
            var events = _events;
            _events = new List<PendingEvent>();
            foreach (var pending in events)
            {
                if (pending.Unit != null && (pending.AnyPath || pending.Unit.PathVersion == pending.PathVersion))
                {
                    pending.Callback();
                }
            }
        }

        /// <summary>Stops every unit and drops the queued callbacks.</summary>
        public void ResetActiveUnits()
        {
            foreach (var unit in _units)
            {
                if (unit != null)
                {
                    unit.ForceStopWalk();
                }
            }
            _events.Clear();
        }

        /// <summary>Forgets every unit and queued callback; units register again on Initialize.</summary>
        public void Reset()
        {
            _units.Clear();
            _events.Clear();
        }

        /// <summary>Shuts the system down: no more jobs run.</summary>
        public void Finish()
        {
            Reset();
            _finished = true;
        }

        internal void Register(UnitWalkController unit)
        {
            if (!_units.Contains(unit))
            {
                _units.Add(unit);
            }
        }

        internal void Queue(UnitWalkController unit, bool anyPath, Action callback)
        {
            _events.Add(new PendingEvent { Unit = unit, PathVersion = unit.PathVersion, AnyPath = anyPath, Callback = callback });
        }
    }
}
