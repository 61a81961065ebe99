// Stand-in for PlayMaker (HutongGames.PlayMaker): FSM variables, shared by reference between the FSM and its actions.
using UnityEngine;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// Holds only Value; PlayMaker's variables also carry Name and UseVariable.
    /// </summary>
    public class FsmInt
    {
        public int Value { get; set; }

        public static implicit operator FsmInt(int value)
        {
            return new FsmInt { Value = value };
        }
    }

    public class FsmFloat
    {
        public float Value { get; set; }

        public static implicit operator FsmFloat(float value)
        {
            return new FsmFloat { Value = value };
        }
    }

    public class FsmBool
    {
        public bool Value { get; set; }

        public static implicit operator FsmBool(bool value)
        {
            return new FsmBool { Value = value };
        }
    }

    public class FsmString
    {
        public string Value { get; set; }
    }

    public class FsmMaterial
    {
        public Material Value { get; set; }
    }
}
