// Stand-in for UnityEngine UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems): widgets that keep their state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
    }

    /// <summary>Fades and blocks a UI subtree; parents' groups gate Selectable.IsInteractable.</summary>
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    /// <summary>Runtime listeners (not copied by Instantiate, like Unity's non-persistent calls).</summary>
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] private readonly List<UnityAction> _calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => _calls.Add(call);

        public void RemoveListener(UnityAction call) => _calls.RemoveAll(c => c.Equals(call));

        public void RemoveAllListeners() => _calls.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in _calls.ToArray())
            {
                call();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    /// <summary>Input routing for UI. The console host has no pointer over UI.</summary>
    public class EventSystem : UIBehaviour
    {
        private static EventSystem _current;

        /// <summary>The scene's event system, created on first use.</summary>
        public static EventSystem current => _current ? _current : _current = new GameObject("EventSystem").AddComponent<EventSystem>();

        public bool IsPointerOverGameObject() => false;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;

        /// <summary>
        /// An unset material stays null here, whereas Unity's getter falls back to the graphic's
        /// default material.
        /// </summary>
        public Material material { get; set; }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        /// <summary>Interactable, and no parent CanvasGroup forbids it.</summary>
        public bool IsInteractable()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.go.components.OfType<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable)
                    {
                        return false;
                    }
                }
            }
            return interactable;
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        private float _value;

        /// <summary>Clamped to the default 0..1 range.</summary>
        public float value { get => _value; set => _value = Mathf.Clamp01(value); }
    }

    public class ScrollRect : UIBehaviour
    {
        public float verticalNormalizedPosition { get; set; }

        public float horizontalNormalizedPosition { get; set; }
    }

    public class LayoutElement : UIBehaviour
    {
        public float preferredWidth { get; set; } = -1f;

        public float preferredHeight { get; set; } = -1f;
    }

    public class CanvasScaler : UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}
