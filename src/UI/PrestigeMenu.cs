/*
 * Animates the prestige menu: it fills in the current evolution's title and multiplier bonus, then
 * stages its title, name and subtitle areas in, and slides them out again on hide.
 * InitializeInternal caches each area's RectTransform and anchored position, and
 * ShowAnimatedInternal uses these on every show to reset the starting positions, so
 * InitializeInternal must run before the first show.
 */
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI.Popups;
using Zaltanix.IdleMarket.Utils;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI {
    public class PrestigeMenu : MarketMenu {
        [SerializeField] private TextMeshProUGUI islandName;

        [SerializeField] private TextMeshProUGUI multiplierName;


        [Header("Areas")]
        [SerializeField] private CanvasGroup _background;
        [SerializeField] private CanvasGroup             _titleArea;
        [SerializeField] private CanvasGroup             _nameArea;
        [SerializeField] private CanvasGroup             _subtitleArea;

        private RectTransform  _titleRect;
        private RectTransform  _nameRect;
        private RectTransform  _subtitleRect;
        /// <summary>
        /// Anchored positions captured once; each show offsets from them.
        /// </summary>
        private Vector2        _titleOriginalPos;
        private Vector2        _nameOriginalPos;
        private Vector2        _subtitleOriginalPos;
        [Inject]
        protected MarketSystem marketSystem { get; private set; }

        
        protected override void InitializeInternal () {
            _titleRect             = _titleArea.GetComponent<RectTransform>();
            _nameRect             = _nameArea.GetComponent<RectTransform>();
            _subtitleRect          = _subtitleArea.GetComponent<RectTransform>();
            _titleOriginalPos      = _titleRect.anchoredPosition;
            _nameOriginalPos      = _nameRect.anchoredPosition;
            _subtitleOriginalPos   = _subtitleRect.anchoredPosition;
        }

        protected override Sequence ShowAnimatedInternal (float duration = 0.2f) {       
            // The text is looked up with the key TITLE_ followed by the evolution id, and
            // EVOLUTIONS as the second argument.
            islandName.text = Language.Get("TITLE_"+marketSystem.EvolutionModel.id, "EVOLUTIONS");

            // Turns the multiplier factor into a bonus percentage: a factor of 1.5 gives 150 - 100
            // = 50, which is then written with the N0 format between a plus sign and a percent
            // sign.
            var newMultiplier  = marketSystem.GetEvolutionMultiplier(marketSystem.EvolutionModel.id)* 100 - 100;
            multiplierName.text = "+" + newMultiplier.ToDotSeparated("N0") + "%";

            var sequence = DOTween.Sequence();
            sequence.SetId("UI");
            // Positions are set absolutely on each show, so the title and subtitle always start
            // 100 units below their cached spots, matching the 100 passed to ShowVerticalIn, and
            // the name starts exactly on its spot.
            _titleRect.anchoredPosition = _titleOriginalPos + new Vector2(0, -100);
            _nameRect.anchoredPosition = _nameOriginalPos + new Vector2(0, 0);
            _subtitleRect.anchoredPosition = _subtitleOriginalPos + new Vector2(0, -100);
            
            // With the default duration of 0.2, the title takes 0.04 s with the 0.02 s background
            // fade joined to it, then the name 0.08 s, a 0.02 s pause and the subtitle 0.03 s, or
            // 0.17 s in total.
            sequence.Append(UIAnimations.ShowVerticalIn(_titleArea, duration * 0.2f, 100));
            sequence.Join(UIAnimations.ShowGroupFadeIn(_background, duration * 0.1f));
            sequence.Append(UIAnimations.ShowHorizontalIn(_nameArea, duration * 0.4f, 0));
            
            sequence.AppendInterval(duration * 0.1f);
            sequence.Append(UIAnimations.ShowVerticalIn(_subtitleArea, duration * 0.15f, 100));

            return sequence;
        }

        protected override Sequence HideAnimatedInternal (float duration = 0.2f) {
            var sequence = DOTween.Sequence();
            sequence.SetId("UI");
            // The three areas slide out together over half the duration and the background then
            // fades over the other half, so the whole hide lasts exactly duration.
            sequence.Append(UIAnimations.HideVerticalOut(_titleArea, duration * 0.5f, -100));
            sequence.Join(UIAnimations.HideVerticalOut(_nameArea, duration * 0.5f, -100));
            sequence.Join(UIAnimations.HideVerticalOut(_subtitleArea, duration * 0.5f, -100));
            sequence.Append(UIAnimations.HideGroupFadeOut(_background, duration * 0.5f));

            return sequence;
        }

        /// <summary>
        /// The menu subscribes to no events, so both overrides are left empty.
        /// </summary>
        protected override void SubscribeToEventsInternal () {
            
        }

        protected override void UnSubscribeToEventsInternal () {
            
        }
    }
}
