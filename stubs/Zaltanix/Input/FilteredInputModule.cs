// Stand-in for zaltanix.input (the maker's input module): input that can be limited to one clickable object.
using UnityEngine;

namespace zaltanix.input
{
    /// <summary>
    /// While the filter is on, only the object named clickableObject should react to clicks.
    /// </summary>
    public class FilteredInputModule : MonoBehaviour
    {
        public bool isFilterEnabled;
        public string clickableObject;
    }
}
