// Stand-in for zaltanix.ui (the maker's UI components): a label that shows the localized text of its key.
using TMPro;
using UnityEngine;

namespace zaltanix.ui
{
    /// <summary>
    /// Writes Language.Get(key, sheet) into the TMP_Text on the same game object.
    /// </summary>
    public class TextLocalize : MonoBehaviour
    {
        public string key;
        public string sheet;

        public void Localize()
        {
            var label = GetComponent<TMP_Text>();
            if (label != null)
            {
                label.text = Language.Get(key, sheet);
            }
        }
    }
}
