// Stand-in for PlayMaker (HutongGames.PlayMaker): the base of the actions a state runs.
namespace HutongGames.PlayMaker
{
    /// <summary>
    /// An action of a state. OnEnter runs when the state is entered, OnUpdate every frame until
    /// the action calls Finish; when every action of the state has finished, "FINISHED" fires.
    /// </summary>
    public abstract class FsmStateAction
    {
        /// <summary>The FSM the action belongs to (set by <see cref="Fsm.AddState"/>).</summary>
        public Fsm Fsm { get; internal set; }

        internal FsmState State { get; set; }

        internal bool Finished { get; set; }

        public virtual void OnEnter()
        {
        }

        public virtual void OnUpdate()
        {
        }

        /// <summary>Marks the action done; the last one to finish fires "FINISHED".</summary>
        public void Finish()
        {
            Finished = true;
            Fsm?.ActionFinished(this);
        }
    }

    /// <summary>Base of the game's own general-purpose actions.</summary>
    public abstract class CustomPlayMakerActions : FsmStateAction
    {
    }
}
