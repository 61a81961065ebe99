/*
 * Animates a strip along its width. Expand and Shrink tween the body to a new width at the
 * original height, and move the end piece too when there is one.
 */
using DG.Tweening;
using UnityEngine;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class HorizontalStrip : Strip
    {
        public override Sequence Expand(float size, float duration = 0.2f)
        {
            var sequence = DOTween.Sequence();
            Vector2 newSize = new Vector2(size , _originalHeight);
            // Only expanding uses the OutBack ease, so the body overshoots slightly before it
            // settles.
            sequence.Append(_bodyRect.DOSizeDelta(newSize, duration).SetEase(Ease.OutBack));
            if (HasEnd)
            {
                // Join runs the end move alongside the resize. Expanding lowers the end by its
                // height, and Shrink returns it to zero.
                sequence.Join(_endRect.DOAnchorPos(new Vector2(0, -_endHeight), duration));
            }

            return sequence;
        }

        public override Sequence Shrink(float size, float duration = 0.2f)
        {
            var sequence = DOTween.Sequence();
            Vector2 newSize = new Vector2(size , _originalHeight);
            sequence.Append(_bodyRect.DOSizeDelta(newSize, duration));
            if (HasEnd)
            {
                sequence.Join(_endRect.DOAnchorPos(new Vector2(0, 0), duration));
            }

            return sequence;
        }
    }
}
