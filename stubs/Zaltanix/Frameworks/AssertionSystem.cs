// Stand-in for Zaltanix.Frameworks.Assertion.Systems (the maker's runtime checks): logs failed checks.
using UnityEngine;
using Zaltanix.Core.IoC;

namespace Zaltanix.Frameworks.Assertion.Systems
{
    public interface IAssertionSystem
    {
        /// <summary>
        /// True when the values differ; otherwise reports the message as the mode says and returns false.
        /// </summary>
        bool IsNotEqual(object value, object other, string message, EErrorMode mode = EErrorMode.LogErrorOnly);
    }

    public class AssertionSystem : IAssertionSystem
    {
        public bool IsNotEqual(object value, object other, string message, EErrorMode mode = EErrorMode.LogErrorOnly)
        {
            if (IsNull(value) ? !IsNull(other) : !Equals(value, other))
            {
                return true;
            }
            Debug.LogError(message);
            return false;
        }

        // A destroyed Unity object counts as null.

        private static bool IsNull(object value)
        {
            return value == null || (value is Object unityObject && unityObject == null);
        }
    }
}
