// Stand-in for PlayMaker: the component that runs an Fsm while its GameObject is active.
using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>
/// Runs <see cref="Fsm"/>: each time the component is enabled the FSM enters its start state on
/// the next Update (so the owner can set up the actions first); every Update then runs the
/// active state's unfinished actions' OnUpdate. Disabling stops the FSM.
/// </summary>
public class PlayMakerFSM : MonoBehaviour
{
    private readonly Fsm _fsm = new Fsm();
    private bool _startPending;

    public Fsm Fsm => _fsm;

    /// <summary>Sends the event to the FSM.</summary>
    public void SendEvent(string eventName)
    {
        _fsm.Event(eventName);
    }

    private void OnEnable()
    {
        _startPending = true;
    }

    private void OnDisable()
    {
        _startPending = false;
        _fsm.Stop();
    }

    private void Update()
    {
        if (_startPending)
        {
            _startPending = false;
            _fsm.Start();
        }
        else
        {
            _fsm.Update();
        }
    }
}
