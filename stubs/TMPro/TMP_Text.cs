// Stand-in for TextMesh Pro (TMPro): text components that hold their text and colour (no rendering).
using UnityEngine;

namespace TMPro
{
    /// <summary>Base of the TextMesh Pro text components.</summary>
    public class TMP_Text : MonoBehaviour
    {
        public string text { get; set; }

        public Color color { get; set; }
    }

    /// <summary>Text drawn on a UI canvas.</summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>Text drawn in the 3D world.</summary>
    public class TextMeshPro : TMP_Text
    {
    }
}
