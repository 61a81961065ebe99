/*
 * Fades one canvas group in to alpha 1 on show and out to alpha 0 on hide, each time wrapping the
 * tween in a new DOTween sequence that goes back to the MarketMenu base.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Evolution
{
    public class EvolutionAnimationMenu : MarketMenu
    {
        [SerializeField] CanvasGroup _canvasGroup;

        protected override Sequence ShowAnimatedInternal(float duration = 0.2F)
        {
            Sequence sequence = DOTween.Sequence();

            sequence.Append(_canvasGroup.DOFade(1f, duration));

            return sequence;
        }

        protected override Sequence HideAnimatedInternal(float duration = 0.2F)
        {
            Sequence sequence = DOTween.Sequence();

            sequence.Append(_canvasGroup.DOFade(0f, duration));

            return sequence;
        }

        /// <summary>
        /// This menu listens to nothing, so both event hooks stay empty.
        /// </summary>
        protected override void SubscribeToEventsInternal()
        {
        }

        protected override void UnSubscribeToEventsInternal()
        {
        }
    }
}
