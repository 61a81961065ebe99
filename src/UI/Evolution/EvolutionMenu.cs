/*
 * Lists evolution levels as a vertical column of widgets and lets the player buy the next one.
 * Each show sets up the widgets from level 0 to two levels past the current evolution, cloning
 * widgets when the list is too short. It then runs the shared menu show animation and scrolls to
 * the current level. Refresh recomputes which widget can be bought. A buy click goes to
 * MarketSystem.BuyEvolution. FadeToWhite covers the menu with a white image, and the next show
 * hides that image again.
 */
using System.Collections.Generic;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.IdleMarket.Market;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Evolution
{
    public class EvolutionMenu : MarketMenu
    {
        [Inject]
        private IAssetProvider assetProvider;
        [Inject] protected MarketSystem marketSystem { get; private set; }

        [SerializeField] private List<EvolutionWidget> widgets = new List<EvolutionWidget>();

        [SerializeField] CanvasGroup _headerArea;
        [SerializeField] CanvasGroup _bodyArea;
        [SerializeField] Image _whiteImage;
        [SerializeField] ScrollRect scrollRect;

        public int CurrentIndex { get; private set; }

        protected override void InitializeInternal()
        {
        }

        protected override Sequence ShowAnimatedInternal(float duration = 0.2F)
        {
            _whiteImage.DOFade(0f, 0f);
            _whiteImage.gameObject.SetActive(false);

            int currentEvolution = marketSystem.GetModel().evolution;
            int maxEvolution = marketSystem.MaxEvolutionLevel;
            int maxLevel = maxEvolution + 1;
            // Shows up to two levels past the current one, capped at max level + 1; e.g. current 3
            // with max 5 gives 5, so widgets 0 to 5 are set up.
            int maxToShow = Mathf.Clamp(currentEvolution + 2, 0, maxLevel);

            for (int i = 0; i <= maxToShow; i++)
            {
                if (widgets.Count <= i)
                {
                    // Clones alternate between the first two widgets (i % 2), so the serialized
                    // list needs at least two entries before it can grow.
                    widgets.Add(Instantiate(widgets[i % 2], widgets[0].transform.parent));
                }
                // Only the level directly after the current one can be bought, and only when the
                // money covers its cost.
                bool canPurchase = marketSystem.GetMoney() >= marketSystem.GetEvolutionCost(i) && currentEvolution + 1 == i;
                widgets[i].Initialize(i, currentEvolution, maxEvolution, assetProvider, marketSystem.GetEvolutionMultiplier(i), marketSystem.GetEvolutionCost(i), canPurchase, OnEvolveButtonClicked);
            }

            var model = marketSystem.GetModel();

            var tween = DG.Tweening.DOTween.Sequence().SetId("UI");
            Sequence sequence = UIAnimations.ShowMenu(_headerArea, new CanvasGroup[] { _bodyArea }, duration);

            sequence.AppendCallback(() =>
            {
                // Scrolls to the current level's share measured from the top; e.g. current 3 with
                // maxToShow 5 gives 1 - 0.6 = 0.4.
                scrollRect.verticalNormalizedPosition = 1f - (float)currentEvolution / maxToShow;
            });
            return sequence;
        }

        protected override Sequence HideAnimatedInternal(float duration = 0.2F)
        {
            return UIAnimations.HideMenu(_headerArea, new CanvasGroup[] { _bodyArea }, duration);
        }

        protected override void SubscribeToEventsInternal()
        {
        }

        protected override void UnSubscribeToEventsInternal()
        {
        }

        private void OnEvolveButtonClicked(int index)
        {
            marketSystem.BuyEvolution(index);
        }

        protected override void Refresh()
        {
            base.Refresh();

            // Goes over every widget, including any created on an earlier show that lies beyond
            // this show's range.
            for(int i =0; i < widgets.Count; i++)
            {
                bool canPurchase = marketSystem.GetMoney() >= marketSystem.GetEvolutionCost(i) && marketSystem.GetModel().evolution + 1 == i;
                widgets[i].Refresh(canPurchase);
            }
        }

        public void FadeToWhite()
        {
            _whiteImage.gameObject.SetActive(true);
            _whiteImage.DOFade(1f, 0.5f);
        }
    }
}
