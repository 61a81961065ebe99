/*
 * Shows one popup at a time over a dimming background and hides it again, running every fade as a
 * DOTween sequence. Each public Show method configures one serialized popup and passes it to
 * ShowPopup. ShowPopup refuses while CurrentPopup is still visible; otherwise it hooks the popup's
 * close button, fades the background in, filters SelectSystem to INVALID and plays the popup's
 * intro. A close request runs through OnCurrentPopupCloseRequested into HidePopup, which clears
 * CurrentPopup at once, so a new popup may start while the old one is still fading out. Initialize
 * has to run first so the background and four of the popups start hidden.
 */
using System;
using Zaltanix.Core.Game.Audio;
using Zaltanix.IdleMarket.Boosters;
using Zaltanix.IdleMarket.Selection;
using Zaltanix.IdleMarket.UI.Popups;
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.UI {
    public class PopupsSystem : MonoBehaviour {
        [Header("Paremeters")]
        [SerializeField][Range(0.1f, 1f)] private float          _backgroundFadeDuration = 0.2f;
        /// <summary>
        /// Target alpha of the background while a popup is shown; at its default of 0 the
        /// background stays invisible but still blocks raycasts.
        /// </summary>
        [SerializeField][Range(0.0f, 1f)] private float          _backgroundOpacity;
        [SerializeField][Range(0.1f, 1f)] private float          _defaultPopupInDuration  = 0.2f;
        [SerializeField][Range(0.1f, 1f)] private float          _defaultPopupOutDuration = 0.2f;
        [Inject]                          private AudioSystem    _audioSystem;

        [Header("Refences")]                                              
        [SerializeField] private CanvasGroup              _background;
        [SerializeField] private WatchVIPVideoPopup       _watchVIPVideoPopup;
        [SerializeField] private WaitingServerResponsePopup _waitingServerResponsePopup;
        [SerializeField] private LabelPopup               _labelPopup;
        [SerializeField] private BinaryChoicePopup        _binaryChoicePopup;
        [SerializeField] private WatchVideoForBoosterPopup _watchVideoForBoosterPopup;
        [SerializeField] private FAQPopup                 _faqPopup;
        [SerializeField] private QuantitiesPopup          _quantitiesPopup;

        /// <summary>
        /// Holds only the latest background fade. ShowBackground and HideBackground both kill it
        /// before starting another, so a hide's deactivating callback cannot run after a later
        /// show.
        /// </summary>
        private Sequence _backgroundSequence;

        [Inject] protected SelectSystem SelectSystem { get; private set; }

        /// <summary>
        /// Set by ShowPopup and cleared by HidePopup before the outro finishes, so it names the
        /// popup that owns the screen, not one still animating out.
        /// </summary>
        protected MarketPopup CurrentPopup { get; private set; }


        public bool HasPopupVisible => CurrentPopup != null &&  CurrentPopup.IsVisible;

        public bool CanCloseCurrentPopup => CurrentPopup.CanBeClosedManually;

        public bool CanShowQuantitiesPopup => !_quantitiesPopup.HasBeenShownBefore;



        /// <summary>
        /// Calls Initialize on four popups, then hides each one with zero duration; HidePopup skips
        /// any that are not visible, and the background is faded to alpha 0 with zero duration and
        /// deactivated.
        /// </summary>
        public void Initialize () {
            _watchVIPVideoPopup.Initialize();
            _waitingServerResponsePopup.Initialize();
            _faqPopup.Initialize();
            _quantitiesPopup.Initialize();

            HideBackground(0f);
            HidePopup(_watchVIPVideoPopup, 0f);
            HidePopup(_waitingServerResponsePopup, 0f);
            HidePopup(_faqPopup, 0f);
            HidePopup(_quantitiesPopup, 0f);
        }

        public WatchVIPVideoPopup ShowWatchVIPVideoPopup () {
            ShowPopup(_watchVIPVideoPopup, _defaultPopupInDuration);
            
            return _watchVIPVideoPopup;
        }

        public WaitingServerResponsePopup ShowWaitingServerResponsePopup () {
            ShowPopup(_waitingServerResponsePopup, _defaultPopupInDuration);
            
            return _waitingServerResponsePopup;
        }

        /// <summary>
        /// The three booster methods share one popup instance and differ only in the BoosterType
        /// set before showing, so only one of them can be open at a time.
        /// </summary>
        public WatchVideoForBoosterPopup ShowWatchVideoForBusBoosterPopup () {
            _watchVideoForBoosterPopup.SetBoosterType(BoosterType.Bus);
            ShowPopup(_watchVideoForBoosterPopup, _defaultPopupInDuration);
            
            return _watchVideoForBoosterPopup;
        }

        public WatchVideoForBoosterPopup ShowWatchVideoForShopsBoosterPopup () {
            _watchVideoForBoosterPopup.SetBoosterType(BoosterType.Shops);
            ShowPopup(_watchVideoForBoosterPopup, _defaultPopupInDuration);
            
            return _watchVideoForBoosterPopup;
        }

        public WatchVideoForBoosterPopup ShowWatchVideoForCheckoutsBoosterPopup () {
            _watchVideoForBoosterPopup.SetBoosterType(BoosterType.Checkouts);
            ShowPopup(_watchVideoForBoosterPopup, _defaultPopupInDuration);
            
            return _watchVideoForBoosterPopup;
        }

        public QuantitiesPopup ShowQuantitiesPopup () {
            ShowPopup(_quantitiesPopup, _defaultPopupInDuration);

            // Set only when the show call took, so CanShowQuantitiesPopup is false from then on.
            if (CurrentPopup == _quantitiesPopup) _quantitiesPopup.HasBeenShownBefore = true;
            return _quantitiesPopup;
        }

        /// <summary>
        /// Uses fixed title and description keys and no close callback.
        /// </summary>
        public void ShowErrorPopup () {
            ShowLabelPopup("ERROR_TITLE", "ERROR_DESCRIPTION");
        }

        /// <summary>
        /// Assigns the keys and the optional close callback to the single label popup, then shows
        /// it with the default in-duration; nothing is returned to the caller.
        /// </summary>
        public void ShowLabelPopup (string title, string description, Action onClose = null) {
            _labelPopup.TitleKey = title;
            _labelPopup.DescriptionKey = description;
            _labelPopup.OnClose = onClose;
            ShowPopup(_labelPopup, _defaultPopupInDuration);
        }

        /// <summary>
        /// onAccept and onCancel may be null and are stored on the popup exactly as given.
        /// </summary>
        public void ShowBinaryChoicePopup (string titleKey, string descriptionKey, Action onAccept = null, Action onCancel = null) {
            _binaryChoicePopup.TitleKey = titleKey;
            _binaryChoicePopup.DescriptionKey = descriptionKey;
            _binaryChoicePopup.OnAccept = onAccept;
            _binaryChoicePopup.OnCancel = onCancel;
            ShowPopup(_binaryChoicePopup, _defaultPopupInDuration);
        }

        public void ShowFAQPopup () {
            ShowPopup(_faqPopup, _defaultPopupInDuration);
        }

        /// <summary>
        /// Does nothing when there is no current popup; otherwise it plays the close sound and
        /// calls Close on the popup, and no hide sequence is started here.
        /// </summary>
        public void HideCurrentPopup () {
            if (CurrentPopup == null) {
                return;
            }
            _audioSystem.Play("ui_close_popup");
            CurrentPopup.Close();
        }

        /// <summary>
        /// Activates the background and turns on raycast blocking before the fade to
        /// _backgroundOpacity starts, so input behind a popup is blocked from the first frame of
        /// the fade.
        /// </summary>
        private Sequence ShowBackground (float duration) {
            _backgroundSequence?.Kill();

            var s = DOTween.Sequence();
            s.SetId("UI");
            s.AppendCallback(() => { _background.gameObject.SetActive(true); _background.blocksRaycasts = true; });
            s.Append(_background.DOFade(_backgroundOpacity, duration));
            
            _backgroundSequence = s;
            return s;
        }

        /// <summary>
        /// Fades out first and only then deactivates and unblocks, so the background keeps catching
        /// input until it is fully transparent; with duration 0, as in Initialize, both steps
        /// follow at once.
        /// </summary>
        private Sequence HideBackground (float duration) {
            _backgroundSequence?.Kill();

            var s = DOTween.Sequence();
            s.SetId("UI");
            s.Append(_background.DOFade(0f, duration));
            s.AppendCallback(() => { _background.gameObject.SetActive(false); _background.blocksRaycasts = false; });
            
            _backgroundSequence = s;
            return s;
        }

        /// <summary>
        /// Checks run in order: a visible current popup is logged and refused, then a null popup or
        /// one that is already visible is ignored silently.
        /// </summary>
        private void ShowPopup (MarketPopup popup, float duration) {
            if (HasPopupVisible) {
                Debug.LogError("There is already a popup visible. Close the current one before opening a new one.");
                return;
            }
            if (popup == null) {
                return;
            }
            if (popup.IsVisible) {
                return;
            }
            // Initialize runs on every show and pairs with the Dispose at the end of HidePopup's
            // outro; the listener added here is removed by HidePopup's sequence.
            popup.Initialize();
            popup.OnCloseButtonClicked.AddListener(OnCurrentPopupCloseRequested);

            // With both durations at their default of 0.2, the background fade and the popup intro
            // run side by side for 0.2 seconds.
            ShowBackground(_backgroundFadeDuration);
            _audioSystem.Play("ui_open_popup");
            var s = DOTween.Sequence();
            s.SetId("UI");
            // Selection is switched to INVALID and the popup is activated inside the sequence,
            // just before popup.Show plays, rather than right away.
            s.AppendCallback(() => {
                SelectSystem.Filter(SelectController.eType.INVALID);
                popup.gameObject.SetActive(true);
            });
            s.Append(popup.Show(duration));
            s.Play();

            // Assigned at once, before the sequence has run.
            CurrentPopup = popup;
        }

        /// <summary>
        /// Ignores a popup that is null or not visible, so repeated close requests and the hide
        /// calls in Initialize do nothing.
        /// </summary>
        private void HidePopup (MarketPopup popup, float duration) {
            if (popup == null || !popup.IsVisible) {
                return;
            }

            HideBackground(_backgroundFadeDuration);

            var s = DOTween.Sequence();
            s.SetId("UI");
            s.AppendCallback(() => popup.OnCloseButtonClicked.RemoveListener(OnCurrentPopupCloseRequested));
            s.Append(popup.Hide(duration));
            s.AppendCallback(() => {
                // A popup shown during the outro keeps its filter, and this popup, when shown
                // again meanwhile, stays active.
                if (CurrentPopup == null) SelectSystem.Filter(SelectController.eType.NONE);
                if (CurrentPopup == popup) return;
                popup.gameObject.SetActive(false);
                popup.Dispose();
            });
            s.Play();
            
            // Cleared before the outro completes, so HasPopupVisible turns false at once, and that
            // lets a new popup open during the fade.
            CurrentPopup = null;
        }


        /// <summary>
        /// Listener on the current popup's close button; it hides the popup with the out-duration
        /// instead of the in-duration.
        /// </summary>
        private void OnCurrentPopupCloseRequested () {
            HidePopup(CurrentPopup, _defaultPopupOutDuration);
        }
    }
}
