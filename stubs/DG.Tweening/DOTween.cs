// Stand-in for DOTween (DG.Tweening): the static entry point and the manager that advances tweens every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Creates tweens and sequences and advances every playing root tween on each engine tick.
    /// </summary>
    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        static DOTween()
        {
            Engine.Ticked += Update;
            // Tweens of the scene that a reset forgets stop with it.
            Engine.Resetting += _tweens.Clear;
        }

        /// <summary>Creates an empty sequence that starts playing on the next tick.</summary>
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Tweens a float from the getter's value at start to endValue.</summary>
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            return new Tweener(setter, duration, () =>
            {
                float from = getter();
                return t => setter(from + (endValue - from) * t);
            });
        }

        /// <summary>Pauses every root tween with this id.</summary>
        public static void Pause(object id)
        {
            SetPlaying(id, false);
        }

        /// <summary>Resumes every root tween with this id.</summary>
        public static void Play(object id)
        {
            SetPlaying(id, true);
        }

        /// <summary>No pool to size in the stand-in.</summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity)
        {
        }

        internal static void Add(Tween tween)
        {
            _tweens.Add(tween);
        }

        internal static void KillTarget(object target)
        {
            foreach (var tween in _tweens)
            {
                if (!tween.isNested && Equals(tween.target, target))
                {
                    tween.Kill();
                }
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutQuad:
                    return 1f - (1f - t) * (1f - t);
                case Ease.OutBack:
                    const float s = 1.70158f;
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                default:
                    return t;
            }
        }

        private static void SetPlaying(object id, bool playing)
        {
            foreach (var tween in _tweens)
            {
                if (tween.isActive && !tween.isNested && Equals(tween.id, id))
                {
                    tween.isPlaying = playing;
                }
            }
        }

        private static void Update(float deltaTime)
        {
            // Tweens created during this tick start on the next one.
            foreach (var tween in _tweens.ToArray())
            {
                if (!tween.isActive || !tween.isPlaying || tween.isNested)
                {
                    continue;
                }
                try
                {
                    tween.Advance(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            _tweens.RemoveAll(t => !t.isActive || t.isNested);
        }
    }
}
