// Stand-in for PlayMaker (HutongGames.PlayMaker.Actions): the standard "Int Add" action.
namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// Adds a value to an int variable, then finishes.
    /// </summary>
    public class IntAdd : FsmStateAction
    {
        public FsmInt intVariable;
        public FsmInt add;

        public override void OnEnter()
        {
            intVariable.Value += add.Value;
            Finish();
        }
    }
}
