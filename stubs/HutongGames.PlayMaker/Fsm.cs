// Stand-in for PlayMaker (HutongGames.PlayMaker): a small state machine built in code and run by PlayMakerFSM.
using System;
using System.Collections.Generic;

namespace HutongGames.PlayMaker
{
    /// <summary>A state: actions entered in order, and transitions by event name.</summary>
    public class FsmState
    {
        internal readonly Dictionary<string, FsmState> transitions = new Dictionary<string, FsmState>();

        internal FsmState(string name, FsmStateAction[] actions)
        {
            Name = name;
            Actions = actions;
        }

        public string Name { get; }

        public FsmStateAction[] Actions { get; }
    }

    /// <summary>
    /// A finite state machine. Build it with AddState / AddTransition / AddFsmInt; PlayMakerFSM starts it.
    /// Entering a state calls OnEnter on its actions; Event follows the active state's transition
    /// for that name (unknown events are ignored). A state whose actions have all finished (or
    /// that has none) fires "FINISHED".
    /// </summary>
    public class Fsm
    {
        /// <summary>The event fired when every action of the active state has finished.</summary>
        public const string FinishedEvent = "FINISHED";

        private readonly List<FsmState> _states = new List<FsmState>();
        private readonly Dictionary<string, FsmInt> _ints = new Dictionary<string, FsmInt>();
        private FsmState _next;
        private bool _switching;

        public FsmState[] States => _states.ToArray();

        private FsmState ActiveState { get; set; }

        /// <summary>Adds a state running these actions.</summary>
        public FsmState AddState(string name, params FsmStateAction[] actions)
        {
            var state = new FsmState(name, actions);
            foreach (var action in actions)
            {
                action.Fsm = this;
                action.State = state;
            }
            _states.Add(state);
            return state;
        }

        /// <summary>Event eventName in state fromState moves to state toState.</summary>
        public void AddTransition(string fromState, string eventName, string toState)
        {
            GetState(fromState).transitions[eventName] = GetState(toState);
        }

        /// <summary>Adds an int variable; pass it to actions' FsmInt fields to share it.</summary>
        public FsmInt AddFsmInt(string name)
        {
            var variable = new FsmInt();
            _ints[name] = variable;
            return variable;
        }

        /// <summary>The int variable with that name, or null.</summary>
        public FsmInt GetFsmInt(string name)
        {
            return _ints.TryGetValue(name, out var variable) ? variable : null;
        }

        /// <summary>Enters the first state added.</summary>
        internal void Start()
        {
            if (_states.Count > 0)
            {
                EnterState(_states[0]);
            }
        }

        /// <summary>Leaves the active state; events are ignored until the next Start.</summary>
        internal void Stop()
        {
            ActiveState = null;
            _next = null;
        }

        /// <summary>Follows the active state's transition for eventName, if it has one.</summary>
        public void Event(string eventName)
        {
            if (ActiveState != null && ActiveState.transitions.TryGetValue(eventName, out var target))
            {
                EnterState(target);
            }
        }

        internal void Update()
        {
            var state = ActiveState;
            if (state == null)
            {
                return;
            }
            foreach (var action in state.Actions)
            {
                if (!action.Finished)
                {
                    action.OnUpdate();
                }
                if (ActiveState != state)
                {
                    return;
                }
            }
        }

        internal void ActionFinished(FsmStateAction action)
        {
            // While states are being entered, EnterState checks for FINISHED itself.
            if (!_switching && action.State == ActiveState && AllFinished(ActiveState))
            {
                Event(FinishedEvent);
            }
        }

        private void EnterState(FsmState state)
        {
            // An event sent from inside OnEnter leaves the state at once: the loop enters the next
            // state instead of recursing.
            _next = state;
            if (_switching)
            {
                return;
            }
            _switching = true;
            try
            {
                for (int count = 0; _next != null; count++)
                {
                    if (count == 1000)
                    {
                        throw new InvalidOperationException("FSM loop: 1000 state changes without a pause, last " + _next.Name);
                    }
                    var entering = _next;
                    _next = null;
                    ActiveState = entering;
                    foreach (var action in entering.Actions)
                    {
                        action.Finished = false;
                    }
                    foreach (var action in entering.Actions)
                    {
                        action.OnEnter();
                        if (_next != null || ActiveState != entering)
                        {
                            break;
                        }
                    }
                    if (_next == null && ActiveState == entering && AllFinished(entering)
                        && entering.transitions.TryGetValue(FinishedEvent, out var finished))
                    {
                        _next = finished;
                    }
                }
            }
            finally
            {
                _switching = false;
            }
        }

        private FsmState GetState(string name)
        {
            return _states.Find(s => s.Name == name) ?? throw new ArgumentException("No FSM state " + name);
        }

        private static bool AllFinished(FsmState state)
        {
            return Array.TrueForAll(state.Actions, a => a.Finished);
        }
    }
}
