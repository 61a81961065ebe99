using DG.Tweening;
using UnityEngine;

namespace Zaltanix.IdleMarket.UI
{
    /// <summary>
    /// Shared show/hide tweens for canvas groups. Fades also switch raycast blocking, so a hidden
    /// group lets input through. Moves are relative: the group travels by the offset from where it
    /// is when the tween starts.
    /// </summary>
    public static class UIAnimations
    {
        public static Sequence ShowGroupFadeIn(CanvasGroup group, float duration)
        {
            var sequence = DOTween.Sequence();
            sequence.AppendCallback(() => group.blocksRaycasts = true);
            sequence.Append(group.DOFade(1f, duration));
            return sequence;
        }

        public static Sequence HideGroupFadeOut(CanvasGroup group, float duration)
        {
            var sequence = DOTween.Sequence();
            sequence.AppendCallback(() => group.blocksRaycasts = false);
            sequence.Append(group.DOFade(0f, duration));
            return sequence;
        }

        /// <summary>
        /// Fades in while moving up by offset (down when negative).
        /// </summary>
        public static Sequence ShowVerticalIn(CanvasGroup group, float duration, float offset)
        {
            return ShowGroupFadeIn(group, duration).Join(MoveBy(group, 0f, offset, duration));
        }

        public static Sequence HideVerticalOut(CanvasGroup group, float duration, float offset)
        {
            return HideGroupFadeOut(group, duration).Join(MoveBy(group, 0f, offset, duration));
        }

        /// <summary>
        /// Fades in while moving right by offset (left when negative).
        /// </summary>
        public static Sequence ShowHorizontalIn(CanvasGroup group, float duration, float offset)
        {
            return ShowGroupFadeIn(group, duration).Join(MoveBy(group, offset, 0f, duration));
        }

        /// <summary>
        /// Header and body areas fade in together.
        /// </summary>
        public static Sequence ShowMenu(CanvasGroup header, CanvasGroup[] bodies, float duration)
        {
            var sequence = DOTween.Sequence();
            sequence.Append(ShowGroupFadeIn(header, duration));
            foreach (var body in bodies)
            {
                sequence.Join(ShowGroupFadeIn(body, duration));
            }
            return sequence;
        }

        /// <summary>
        /// Header and body areas fade out together.
        /// </summary>
        public static Sequence HideMenu(CanvasGroup header, CanvasGroup[] bodies, float duration)
        {
            var sequence = DOTween.Sequence();
            sequence.Append(HideGroupFadeOut(header, duration));
            foreach (var body in bodies)
            {
                sequence.Join(HideGroupFadeOut(body, duration));
            }
            return sequence;
        }

        private static Tween MoveBy(CanvasGroup group, float x, float y, float duration)
        {
            var rect = group.GetComponent<RectTransform>();
            // Applies only the step since the last update, so the move adds to any other change
            // of the position instead of overwriting it.
            float done = 0f;
            return DOTween.To(() => done, t =>
            {
                rect.anchoredPosition += new Vector2(x * (t - done), y * (t - done));
                done = t;
            }, 1f, duration);
        }
    }
}
