/*
 * Shop entry for one in-app gem pack. SetInApp only stores the model, so Refresh must follow to
 * draw the amount, featured tag, icon and price. BuyInApp shows a waiting popup and starts the
 * purchase with the source "SHOP". OnInAppPurchaseFinished closes that popup and acts on the
 * result code, crediting visuals on success and showing an error popup on code 2.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Model;
using zaltanix.corebase;
using zaltanix.inapp;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class ShopInAppWidget : MonoBehaviour
    {
        #region PROPERTIES

        [SerializeField] private TextMeshProUGUI _amountLabel;
        [SerializeField] private TextMeshProUGUI _priceLabel;
        [SerializeField] private Image _icon;
        [SerializeField] private TextMeshProUGUI _featuredLabel;

        public CanvasGroup Content;

        [Inject] private MarketSystem _marketSystem;
        [Inject] private DiContainer _zenject;
		[Inject] private MarketGameStaticModel _marketGameStaticModel;
        [Inject] private InAppSystem _inAppSystem;
		[Inject] private NativeInAppSystem _nativeInAppSystem;
		[Inject] protected UISystem _uiSystem;
		[Inject] private IColorLibrary _colorLibrary;
		[Inject] private IAssetProvider _assetProvider;

		private InAppStaticModel _inAppStaticModel;
        
        #endregion

        #region PUBLIC_METHODS

        public void SetInApp(InAppStaticModel inApp)
        {
            _inAppStaticModel = inApp;
        }
        
        public void Refresh() 
        {
            if (_inAppStaticModel == null)
                return;
            
            SetData(_inAppStaticModel.GetResourceType(), _inAppStaticModel.GetResourceAmount(), _inAppStaticModel.featured);
        }

        public void BuyInApp()
        {
            // Does nothing before SetInApp.
            if(_inAppStaticModel == null)
                return;

			_uiSystem.Popups.ShowWaitingServerResponsePopup();

            _inAppSystem.Purchase(_inAppStaticModel, "SHOP", OnInAppPurchaseFinished);
        }
        
        #endregion
        
        #region PRIVATE_METHODS

        private void SetData(string resourceId, int amount, string featured)
        {
            // The localized "UI_GEMS" text gets the dot-separated amount in its first placeholder.
            string textAmount = Language.Get("UI_GEMS", "UI");
            _amountLabel.text = string.Format(textAmount, amount.ToDotSeparated());
            // The featured string serves as both a color key and a localization key. A null or
            // empty value hides the tag.
            if (!string.IsNullOrEmpty(featured))
            {
                _featuredLabel.gameObject.SetActive(true);
                _featuredLabel.color = _colorLibrary.GetAssociatedColor(featured);
                _featuredLabel.text = Language.Get(featured, "UI");
            }
            else
            {
                _featuredLabel.gameObject.SetActive(false);
            }
			
			_icon.sprite = _assetProvider.ProvideResourceByName<Sprite>(_inAppStaticModel.icon);

			SetPrice();
        }

		private void SetPrice()
		{
			string priceText;
			NativeInApp prod;
            // When the store knows the sku with a nonzero priceValue, its own price string is
            // used. A known sku priced 0 falls back to pseudoprice plus "$". An unknown sku shows
            // pseudoprice plus "$", or "-" when pseudoprice is 0; for example, pseudoprice 5 gives
            // "5$".
            if(_nativeInAppSystem.nativeInApps.TryGetValue(_inAppStaticModel.sku, out prod))
			{
                if(prod.priceValue == 0)
                    priceText = _inAppStaticModel.pseudoprice + "$";
                else
                    priceText = prod.price;
            }
			else if (_inAppStaticModel.pseudoprice == 0)
			{
                priceText = "-";
            }
            else
            {
                priceText = _inAppStaticModel.pseudoprice + "$";
            }

            _priceLabel.text = priceText;
        }

		private void OnInAppPurchaseFinished(zaltanix.coreserver.calls.inapp.CallInApp call)
		{
            _uiSystem.Popups.HideCurrentPopup();

            // Code 1 refreshes market visuals and flies the model's gem amount. Codes 0 and -1
            // only close the popup, code 2 leads to the error popup, and any other code does
            // nothing more.
            switch (call.result)
            {
                case 1:
					_marketSystem.RefreshMarketVisuals();
					int amount = _inAppStaticModel.GetResourceAmount();
					ShowFlyingGems(amount);
					break;
                case 0:
                case -1:
					break;
                case 2:
					OnPurchaseError();
                    break;
            }
		}
        
        //Closes the purchase popup and then shows the error popup
		private void OnPurchaseError()
		{
			// Each step waits 0.1s, so the hide runs at about 0.1s and the error popup at about
			// 0.2s. The sequence is tagged with the id "UI".
			var seq = DOTween.Sequence().SetId("UI");
			seq.AppendInterval(0.1f).AppendCallback(() => { _uiSystem.Popups.HideCurrentPopup(); });
			seq.AppendInterval(0.1f).AppendCallback(() => { _uiSystem.Popups.ShowErrorPopup(); });
			seq.Play();
		}

		private void ShowFlyingGems(int gemsAmount)
		{
			// Gems fly from Vector2.zero in the amount taken from the static model, not from the
			// server call.
			_uiSystem.Effects.ShowGemsExplosion();
			_uiSystem.Effects.AddGemsAnimated(gemsAmount, Vector2.zero);
        }
		
		#endregion

	}
}
