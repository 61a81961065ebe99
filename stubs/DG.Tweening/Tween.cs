// Stand-in for DOTween (DG.Tweening): tweens, tweeners, sequences and their settings.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>Easing curves used by the game.</summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        OutBack
    }

    /// <summary>
    /// A timeline of <c>duration</c> seconds. Root tweens play from the next tick and are killed
    /// when they complete; tweens added to a sequence are driven by it.
    /// </summary>
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal Ease ease;
        internal float duration;
        internal Action onComplete;
        internal bool isNested;
        internal bool isPlaying = true;
        internal bool isActive = true;
        private float _elapsed;

        /// <summary>Applies the timeline at position seconds (before easing), firing the callbacks it passes.</summary>
        internal abstract void Render(float position);

        internal void Advance(float deltaTime)
        {
            _elapsed = Math.Min(_elapsed + deltaTime, duration);
            Render(_elapsed);
            if (isActive && _elapsed >= duration)
            {
                isActive = false;
                onComplete?.Invoke();
            }
        }

        /// <summary>Stops the tween where it is.</summary>
        public void Kill()
        {
            isActive = false;
        }

        /// <summary>Jumps to the end, fires the callbacks on the way and OnComplete, and kills the tween (the game always asks for the callbacks).</summary>
        public void Complete(bool withCallbacks)
        {
            if (isActive)
            {
                Advance(duration);
            }
        }
    }

    /// <summary>Tweens one value; its start value is read when it first renders.</summary>
    public sealed class Tweener : Tween
    {
        private readonly Func<Action<float>> _startup;
        private Action<float> _apply;

        /// <param name="startup">Reads the start value and returns the setter for eased progress 0..1.</param>
        internal Tweener(object target, float duration, Func<Action<float>> startup)
        {
            this.target = target;
            this.duration = duration;
            ease = Ease.OutQuad;
            _startup = startup;
            DOTween.Add(this);
        }

        internal override void Render(float position)
        {
            if (_apply == null)
            {
                _apply = _startup();
            }
            _apply(DOTween.Evaluate(ease, duration > 0f ? position / duration : 1f));
        }
    }

    /// <summary>Runs tweens and callbacks placed on a timeline.</summary>
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float Start;
            public Tween Tween;
            public Action Callback;
            public bool Done;
        }

        private readonly List<Item> _items = new List<Item>();
        private float _lastInsertTime;

        internal Sequence()
        {
            ease = Ease.Linear;
            DOTween.Add(this);
        }

        /// <summary>Adds the tween at the end of the sequence.</summary>
        public Sequence Append(Tween tween)
        {
            return Insert(duration, tween);
        }

        /// <summary>Adds the tween at the start time of the last added tween.</summary>
        public Sequence Join(Tween tween)
        {
            return Insert(_lastInsertTime, tween);
        }

        /// <summary>Adds the tween at the given time.</summary>
        public Sequence Insert(float atPosition, Tween tween)
        {
            tween.isNested = true;
            _lastInsertTime = atPosition;
            _items.Add(new Item { Start = atPosition, Tween = tween });
            duration = Math.Max(duration, atPosition + tween.duration);
            return this;
        }

        /// <summary>Adds a callback at the end of the sequence.</summary>
        public Sequence AppendCallback(Action callback)
        {
            _items.Add(new Item { Start = duration, Callback = callback });
            return this;
        }

        /// <summary>Adds an empty interval at the end of the sequence.</summary>
        public Sequence AppendInterval(float interval)
        {
            _lastInsertTime = duration;
            duration += interval;
            return this;
        }

        internal override void Render(float position)
        {
            float p = duration > 0f ? duration * DOTween.Evaluate(ease, position / duration) : position;
            // Index loop: callbacks may append to or kill this sequence.
            for (int i = 0; i < _items.Count && isActive; i++)
            {
                var item = _items[i];
                if (item.Done || p < item.Start)
                {
                    continue;
                }
                if (item.Callback != null)
                {
                    item.Done = true;
                    item.Callback();
                    continue;
                }
                float local = Math.Min(p - item.Start, item.Tween.duration);
                item.Tween.Render(local);
                if (local >= item.Tween.duration)
                {
                    item.Done = true;
                    item.Tween.onComplete?.Invoke();
                }
            }
        }
    }

    /// <summary>Chainable settings and controls.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetId<T>(this T tween, object id) where T : Tween
        {
            tween.id = id;
            return tween;
        }

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T OnComplete<T>(this T tween, Action action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        /// <summary>Resumes a paused tween (new tweens play by themselves).</summary>
        public static T Play<T>(this T tween) where T : Tween
        {
            tween.isPlaying = true;
            return tween;
        }
    }
}
