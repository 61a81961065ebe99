/*
 * Pops up a short quest notice with text and an icon. ShowInfo slides it in and, when the object
 * is active in the hierarchy, starts a timer that slides it out after four seconds. Each new
 * notice stops the pending timer and kills any running hide, so only the latest notice decides
 * when the widget goes away. Hide ends by deactivating the object.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class QuestInfoWidget: MonoBehaviour
    {
        public CanvasGroup canvasGroup;
        public TextMeshProUGUI label;
        public Image icon;
        public RectTransform rectTransform;

        private Coroutine _waitAndHideCoroutine;
        private Sequence _hideSequence;

        private const float ANIMATION_DURATION = 0.2f;
        private const float POSITION_Y = -220f;
        private const float OFFSET_Y = 108f;
        private const float WAIT_DURATION = 4f;

        public void ShowInfo(string text, Sprite sprite)
        {
            label.text = text;
            icon.sprite = sprite;

            // Stopping the earlier timer keeps an older notice from hiding this one early.
            if (_waitAndHideCoroutine != null)
            {
                StopCoroutine(_waitAndHideCoroutine);
                _waitAndHideCoroutine = null;
            }

            Show();
            // Unity cannot start a coroutine on an object that is inactive in the hierarchy, so in
            // that case the hide animation starts at once.
            if (gameObject.activeInHierarchy)
            {
                _waitAndHideCoroutine = StartCoroutine(WaitAndHide());
            }
            else
            {
                Hide();
            }
        }

        private IEnumerator WaitAndHide()
        {
            yield return new WaitForSeconds(WAIT_DURATION);
            Hide();
        }

        private void Show()
        {
            // A hide still playing would deactivate the new notice when it completes.
            _hideSequence?.Kill();
            gameObject.SetActive(true);
            var sequence = DOTween.Sequence().SetId("UI");
            // The zero-length steps snap the notice 108 units below its rest height of -220, to
            // -328, and make it fully transparent. After a short pause it rises to -220 and then
            // fades in.
            sequence.Append(rectTransform.DOAnchorPosY(POSITION_Y - OFFSET_Y, 0, false));
            sequence.Append(canvasGroup.DOFade(0, 0));
            sequence.AppendInterval(.05f);
            sequence.Append(rectTransform.DOAnchorPosY(POSITION_Y, ANIMATION_DURATION, false));
            sequence.Append(canvasGroup.DOFade(1, ANIMATION_DURATION));
            // The ease is set on the whole sequence rather than on each tween.
            sequence.SetEase(Ease.OutBack);
            sequence.Play();
        }

        public void Hide()
        {
            var sequence = DOTween.Sequence().SetId("UI");
            // Hide mirrors Show. It snaps to -220 at full opacity, moves up to -112 and then fades
            // out.
            sequence.Append(rectTransform.DOAnchorPosY(POSITION_Y, 0, false));
            sequence.Append(canvasGroup.DOFade(1, 0));
            sequence.AppendInterval(.05f);
            sequence.Append(rectTransform.DOAnchorPosY(POSITION_Y + OFFSET_Y, ANIMATION_DURATION, false));
            sequence.Append(canvasGroup.DOFade(0, ANIMATION_DURATION));
            sequence.SetEase(Ease.OutBack);
            sequence.OnComplete(HideInmediatly);
            sequence.Play();
            // The sequence is kept so a later Show can kill it before its completion callback
            // deactivates the object.
            _hideSequence = sequence;
        }

        public void HideInmediatly()
        {
            // Deactivating the object also stops any coroutine running on it, including a pending
            // WaitAndHide.
            gameObject.SetActive(false);
        }
    }
}
