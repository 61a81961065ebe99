// Stand-in for DOTween (DG.Tweening): the DO* shortcuts on Unity components that the game uses.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Shortcut tweens; each reads its start value when it first renders and writes the component
    /// property every tick.
    /// </summary>
    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return FloatTween(target, duration, () => target.alpha, v => target.alpha = v, endValue);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return FloatTween(target, duration, () => target.color.a, v => target.color = WithAlpha(target.color, v), endValue);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return FloatTween(target, duration, () => target.color.a, v => target.color = WithAlpha(target.color, v), endValue);
        }

        public static Tweener DOHorizontalNormalizedPos(this ScrollRect target, float endValue, float duration, bool snapping = false)
        {
            // The snapping argument is ignored in this stub, while DOTween, given true, rounds the
            // tweened values to whole numbers.
            return FloatTween(target, duration, () => target.horizontalNormalizedPosition, v => target.horizontalNormalizedPosition = v, endValue);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localScale;
                return t => target.localScale = Lerp(from, endValue, t);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.localPosition;
                return t =>
                {
                    var p = target.localPosition;
                    target.localPosition = new Vector3(p.x, from.y + (endValue - from.y) * t, p.z);
                };
            });
        }

        /// <summary>Rotates to the euler angles the short way round on each axis.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.eulerAngles;
                var delta = new Vector3(DeltaAngle(from.x, endValue.x), DeltaAngle(from.y, endValue.y), DeltaAngle(from.z, endValue.z));
                return t => target.eulerAngles = new Vector3(from.x + delta.x * t, from.y + delta.y * t, from.z + delta.z * t);
            });
        }

        /// <summary>Moves to endValue while hopping numJumps times up to jumpPower.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            var jump = new Tweener(target, duration, () =>
            {
                var from = target.position;
                return t =>
                {
                    var p = Lerp(from, endValue, t);
                    // Each hop here follows a sine arc. DOTween instead builds each hop from an
                    // eased rise and fall, so the heights along the way differ from the library's.
                    float hop = jumpPower * (float)Math.Abs(Math.Sin(Math.PI * numJumps * t));
                    target.position = new Vector3(p.x, p.y + hop, p.z);
                };
            }).SetEase(Ease.Linear);
            var sequence = DOTween.Sequence().Append(jump);
            sequence.target = target;
            return sequence;
        }

        /// <summary>Kills the root tweens whose target is this component (the game never asks to complete them).</summary>
        public static void DOKill(this Component target, bool complete)
        {
            // The complete flag does nothing in this stub. In DOTween, true first sends each tween
            // to its end value and only then kills it.
            DOTween.KillTarget(target);
        }

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.sizeDelta;
                return t => target.sizeDelta = Lerp(from, endValue, t);
            });
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.anchoredPosition;
                return t => target.anchoredPosition = Lerp(from, endValue, t);
            });
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        {
            // Snapping is ignored here too, whereas DOTween, given true, would round the Y
            // position to whole numbers.
            return new Tweener(target, duration, () =>
            {
                var from = target.anchoredPosition;
                return t => target.anchoredPosition = new Vector2(target.anchoredPosition.x, from.y + (endValue - from.y) * t);
            });
        }

        public static Tweener DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = new Vector2(target.preferredWidth, target.preferredHeight);
                return t =>
                {
                    var v = Lerp(from, endValue, t);
                    target.preferredWidth = v.x;
                    target.preferredHeight = v.y;
                };
            });
        }

        private static Tweener FloatTween(object target, float duration, Func<float> getter, Action<float> setter, float endValue)
        {
            return new Tweener(target, duration, () =>
            {
                float from = getter();
                return t => setter(from + (endValue - from) * t);
            });
        }

        private static Color WithAlpha(Color c, float alpha)
        {
            return new Color(c.r, c.g, c.b, alpha);
        }

        private static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        private static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        private static float DeltaAngle(float from, float to)
        {
            return ((to - from) % 360f + 540f) % 360f - 180f;
        }
    }
}
