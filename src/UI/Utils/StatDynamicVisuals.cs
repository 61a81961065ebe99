/*
 * Pairs an inspector range, limited to 0–99, with a color; MinValue and MaxValue floor the
 * slider's x and y, so 12.7 becomes 12.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

namespace Zaltanix.IdleMarket.UI.Utils
{
    [Serializable]
    public struct StatDynamicVisuals
    {
        [MinMaxSlider(0, 99, true)] [SerializeField]
        private Vector2 MinMaxValues;

        [PreviewField] public Color color;

        [HideInInspector]
        public int MinValue
        {
            get { return Mathf.FloorToInt(MinMaxValues.x); }
        }

        [HideInInspector]
        public int MaxValue
        {
            get { return Mathf.FloorToInt(MinMaxValues.y); }
        }
    }
}
