using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Base of the dialogs shown by PopupsSystem. The popup does not hide itself: Close raises
    /// OnCloseButtonClicked and PopupsSystem then plays Hide, deactivates it and calls Dispose.
    /// Needs a CanvasGroup on its object.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class MarketPopup : MonoBehaviour
    {
        /// <summary>
        /// Optional: a popup without one is closed only from code.
        /// </summary>
        [SerializeField] private Button _closeButton;

        private CanvasGroup _canvasGroup;

        public UnityEvent OnCloseButtonClicked = new UnityEvent();

        /// <summary>
        /// True from Show until Hide, including both animations' first frames.
        /// </summary>
        public bool IsVisible { get; private set; }

        /// <summary>
        /// Whether the player may dismiss it (e.g. with the device's back button).
        /// </summary>
        public virtual bool CanBeClosedManually => true;

        /// <summary>
        /// Runs before each showing. A popup left open in the scene counts as visible until hidden.
        /// </summary>
        public virtual void Initialize()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            IsVisible = gameObject.activeSelf;
            if (_closeButton != null)
            {
                _closeButton.onClick.RemoveListener(Close);
                _closeButton.onClick.AddListener(Close);
            }
        }

        public Sequence Show(float duration)
        {
            IsVisible = true;
            return UIAnimations.ShowGroupFadeIn(_canvasGroup, duration);
        }

        public Sequence Hide(float duration)
        {
            IsVisible = false;
            return UIAnimations.HideGroupFadeOut(_canvasGroup, duration);
        }

        /// <summary>
        /// Asks the popups system to close this popup.
        /// </summary>
        public virtual void Close()
        {
            OnCloseButtonClicked.Invoke();
        }

        /// <summary>
        /// Runs after the popup has been hidden and deactivated.
        /// </summary>
        public virtual void Dispose()
        {
        }
    }
}
