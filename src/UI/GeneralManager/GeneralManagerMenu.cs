/*
 * Sells a one-time in-app item and shows whether the player already owns it. On initialization the
 * price label takes the store-reported price for InAppSKU, or falls back to a pseudoprice from the
 * static model. Each time the menu gains focus, it shows either the buy area or the obtained area,
 * depending on MarketSystem.HasGeneralManager. A buy click shows a waiting popup and starts the
 * purchase half a second later. The purchase callback then either hides the popup, refreshes the
 * market and goes back, or replaces the popup with an error.
 */
using zaltanix.coreserver.calls.inapp;
using zaltanix.inapp;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.UI.Buttons;
using DG.Tweening;
using TMPro;
using Zenject;
using UnityEngine;

namespace Zaltanix.IdleMarket.UI.GeneralManager
{
    public class GeneralManagerMenu : MarketMenu
    {
        [Inject] private InAppSystem _inAppSystem;
        [Inject] MarketGameStaticModel _marketGameStaticModel;


        [Header("Parameters")]
        public string InAppSKU;


        [Header("References")]
        [SerializeField] private CanvasGroup _headerArea;
        [SerializeField] private CanvasGroup _bodyArea;


        [Header("Buy Area")]
        [SerializeField] private CanvasGroup _buyArea;
        [SerializeField] private MarketButton _buyButton;
        [SerializeField] private TextMeshProUGUI _priceLabel;
        
        [Header("Obtained Area")]
        [SerializeField] private CanvasGroup _obtainedArea;

        [Inject] protected NativeInAppSystem NativeInAppSystem { get; private set; }
        [Inject] protected zaltanix.corebase.IGameStaticModel GameStaticModel { get; private set; }
        [Inject] protected MarketSystem MarketSystem { get; private set; }

        protected override void InitializeInternal()
        {
            // The store price string is shown as given; the fallback appends a dollar sign, so a
            // pseudoprice of 4.99 displays as "4.99$".
            if (NativeInAppSystem.nativeInApps.TryGetValue(InAppSKU, out var nativeInApp))
            {
                _priceLabel.text = nativeInApp.price;
            }
            else
            {
                var inApp = GameStaticModel.GetInApp(InAppSKU);
                _priceLabel.text = $"{inApp.pseudoprice}$";
            }
        }

        public override void GetFocus()
        {
            base.GetFocus();

            // Refreshing on every focus lets the menu reflect a purchase completed since it was
            // last shown.
            RefreshVisuals();
        }

        private void RefreshVisuals()
        {
            var hasGeneralManager = MarketSystem.HasGeneralManager;

            // The two areas take opposite values, so exactly one of them is visible.
            _buyArea.gameObject.SetActive(!hasGeneralManager);
            _obtainedArea.gameObject.SetActive(hasGeneralManager);
        }
        
        protected override Sequence HideAnimatedInternal(float duration = 0.2f)
        {
            return UIAnimations.HideMenu(_headerArea, new[] { _bodyArea }, duration);
        }

        protected override Sequence ShowAnimatedInternal(float duration = 0.2f)
        {
            return UIAnimations.ShowMenu(_headerArea, new[] { _bodyArea }, duration);
        }

        protected override void SubscribeToEventsInternal()
        {
            _buyButton.onClick.AddListener(OnBuyButtonClicked);
        }

        protected override void UnSubscribeToEventsInternal()
        {
            _buyButton.onClick.RemoveListener(OnBuyButtonClicked);
        }

        private void OnBuyButtonClicked()
        {
            // The sequence is tagged "UI" so DOTween calls can address it by id; the purchase
            // starts 0.5 s after the waiting popup appears.
            var sequence = DOTween.Sequence()
                .SetId("UI");
            sequence.AppendCallback(() => UiSystem.Popups.ShowWaitingServerResponsePopup());
            sequence.AppendInterval(0.5f);

            sequence.AppendCallback(() =>
            {
                var inapp = _marketGameStaticModel.GetInApp(InAppSKU);
                _inAppSystem.Purchase(inapp, "GENERAL_MANAGER", OnPurchaseEnds);
            });
            sequence.Play();
        }

        private void OnPurchaseEnds(CallInApp call)
        {
            // Result 1 means success and 2 means failure; 0, -1 and any other value take no action
            // here.
            switch (call.result) 
            { 
                case 2: OnBuyFails(); break;
                case 1: OnBuySuccess(); break;
                case 0: 
                case -1: break;
            }
        }

        private void OnBuySuccess()
        {
            var sequence = DOTween.Sequence()
                .SetId("UI");
            sequence.AppendCallback(() =>
            {
                UiSystem.Popups.HideCurrentPopup();
                MarketSystem.RefreshMarketVisuals();
            });
            // The market refresh runs before the 0.1 s pause, so it happens before the menu goes
            // back.
            sequence.AppendInterval(0.1f);
            sequence.AppendCallback(OnBackButtonClicked);
            sequence.Play();
        }

        private void OnBuyFails()
        {
            var sequence = DOTween.Sequence()
                .SetId("UI");
            sequence.AppendCallback(() => UiSystem.Popups.HideCurrentPopup());
            // The error popup opens 0.2 s after the waiting popup is hidden.
            sequence.AppendInterval(0.2f);
            sequence.AppendCallback(() => UiSystem.Popups.ShowErrorPopup());

            sequence.Play();
        }
    }
}
