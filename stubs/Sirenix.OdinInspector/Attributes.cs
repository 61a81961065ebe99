// Stand-in for Odin Inspector (Sirenix.OdinInspector): editor-only attributes, no behaviour at run time.
using System;

namespace Sirenix.OdinInspector
{
    public class MinMaxSliderAttribute : Attribute
    {
        /// <summary>
        /// Ignores its arguments, which Odin's attribute keeps as MinValue, MaxValue and
        /// ShowFields.
        /// </summary>
        public MinMaxSliderAttribute(float minValue, float maxValue, bool showFields = false)
        {
        }
    }

    public class OnValueChangedAttribute : Attribute
    {
        public OnValueChangedAttribute(string action)
        {
        }
    }

    public class PreviewFieldAttribute : Attribute
    {
    }

    public class TableListAttribute : Attribute
    {
    }

    public class ValidateInputAttribute : Attribute
    {
        public ValidateInputAttribute(string condition)
        {
        }
    }

    public class ReadOnlyAttribute : Attribute
    {
    }
}
