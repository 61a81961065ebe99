/*
 * Popup that describes one gacha spin and lets the player buy it. Show fills the labels, price,
 * panel sprite and per-rarity widgets from the static model, points the gacha shop camera at the
 * machine, and slides the content up from below the screen while fading it in. Hide reverses this
 * and then deactivates the object. A purchase takes a research snapshot, locks input, shows a
 * waiting popup and launches the spin. Success sends analytics and plays the opening animation,
 * whose end reopens the shop menu and unlocks input. Failure unlocks input and closes the popup.
 */
using Zaltanix.Core.Analytics;
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Audio;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.IdleMarket.Gacha;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.Tutorial;
using Zaltanix.IdleMarket.UI.Buttons;
using Zaltanix.IdleMarket.Utils;
using zaltanix.corebase;
using zaltanix.corebase.user;
using zaltanix.gacha;
using DG.Tweening;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class ShopGachaInfoView : MonoBehaviour
    {
        #region REFERENCES

        [Inject] private GachaShopCamera _gachaShopCamera;
        [Inject] private IAssetProvider _assetProvider;
        [Inject] private IColorLibrary _colorLibrary;
        [Inject] private GachaSpinSystem _gachaSystem;
        [Inject] private UISystem _uiSystem;
        [Inject] private GameplaySystem _gameplaySystem;
        [Inject] private MarketSystem _marketSystem;
        [Inject] private UserController _userController;
        [Inject] private AudioSystem _audioSystem;
        [Inject] private TutorialSystem _tutorialSystem;
        [Inject] private IAnalyticsProvider _analytics;

        #endregion
        #region PROPERTIES

        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _descLabel;
        [SerializeField] private TextMeshProUGUI _priceLabel;

        [SerializeField] private Image _panelImage;

        [SerializeField] private EpicResearchTypeWidget[] _researchAmountWidgets;

        [SerializeField] private MarketButton _purchaseButton;

        [SerializeField] private Button _backgroundButton;

        [SerializeField] private CanvasGroup _canvas;
        [SerializeField] private RectTransform _content;

        /// <summary>
        /// Set by Show and read again in the success handler, so analytics and the machine choice
        /// use whichever model was shown last.
        /// </summary>
        private GachaSpinStaticModel _gachaSpinModel;

        #endregion
        #region PUBLIC_METHODS

        public void Show(GachaSpinStaticModel gachaSpinModel, float duration = 0.2f)
        {
            _audioSystem.Play("machine_appears_popup");
            _gachaSpinModel = gachaSpinModel;

            SetData(gachaSpinModel);

            gameObject.SetActive(true);
            // Zero-duration tweens snap the content below the screen and the alpha to 0, so every
            // Show animates from the same start pose.
            _content.DOLocalMoveY(-Screen.height, 0);
            _canvas.DOFade(0,0);

            Sequence sequence = DOTween.Sequence();

            // visual_index also drives the title key and panel sprite in SetData, so camera, text
            // and art all follow the same index.
            EGachaMachine machine = (EGachaMachine)gachaSpinModel.visual_index;
            _gachaShopCamera.Show(machine);

            sequence.Append(_canvas.DOFade(1, duration));
            // The content rests at local Y -305, which is also the pose Hide snaps to before it
            // animates out.
            sequence.Join(_content.DOLocalMoveY(-305, duration));
            sequence.Play();
        }

        /// <summary>
        /// Skips all animation. Hide also calls this as its last step.
        /// </summary>
        public void HideInmediatly()
        {
            _gachaShopCamera.Hide();
            gameObject.SetActive(false);
        }

        public void Hide(float duration = 0.2f)
        {
            // Hide first snaps to the shown pose, so it animates from a known state even if Show's
            // tween is still running.
            _canvas.DOFade(1, 0);
            _content.DOLocalMoveY(-305, 0);

            Sequence sequence = DOTween.Sequence();
            sequence.Append(_canvas.DOFade(0, duration));
            sequence.Join(_content.DOLocalMoveY(-Screen.height, duration));
            // Deactivation and the camera hide wait until the slide-out finishes.
            sequence.AppendCallback(() => { HideInmediatly(); });

            sequence.Play();
        }

        #endregion
        #region BUTTONS_CALLBACKS

        private void OnPurchaseButtonClick()
        {
            // Does nothing if Show has never set a model.
            if (_gachaSpinModel != null)
            {
                // The research snapshot is taken before the spin is launched, so it records the
                // state from before any prize arrives.
                BackupResearches();
				// The input lock lasts until the spin fails or the opening animation ends, and
				// both paths unlock it.
				_tutorialSystem.LockInput("NothingWillBeClicked");
				_uiSystem.Popups.ShowWaitingServerResponsePopup();
                _gachaSystem.LaunchSpin(_gachaSpinModel.id, OnGachaPurchaseSuccess, OnGachaPurchaseFailed);
            }
        }

		private void OnGachaPurchaseSuccess(zaltanix.coreserver.calls.gachas.GachaPrizesModel[] prizes)
		{
            // Gems spent are reported as the model's amount, the same value shown as the price.
            SendGemsSpentAnalytic(_gachaSpinModel.id, _gachaSpinModel.amount);
            SendSpinAnalytic(_gachaSpinModel.id);

            // Closes the waiting popup opened when the purchase started.
            _uiSystem.Popups.HideCurrentPopup();

            EGachaMachine machine = (EGachaMachine)_gachaSpinModel.visual_index;
            _gameplaySystem.ShowGachaOpeningAnimation(prizes, machine, OnGachaOpeningAnimationFinished);
		}

		private void OnGachaPurchaseFailed(int errorCode)
		{
			_tutorialSystem.UnlockInput();
			_uiSystem.Popups.HideCurrentPopup();
		}

        private void OnGachaOpeningAnimationFinished()
        {
			_uiSystem.ShowShopMenu();
			_tutorialSystem.UnlockInput();
        }

        #endregion
        #region PRIVATE_METHODS
        
        private void BackupResearches()
		{
            _marketSystem.researchesBackup.TakeSnapshot();
        }
        
        private void SetButtonPrice(int amount)
		{
            _priceLabel.text = amount.ToDotSeparated();
            // The button is enabled only when gems are at least the price, so an equal balance
            // counts: 100 gems allow a 100-gem spin. The check runs only inside SetData.
            if(_userController.GetResourceAmount("gems") >= amount)
			{
                _purchaseButton.interactable = true;
                _priceLabel.color = _colorLibrary.GetAssociatedColor("PriceLabelPremium");
            }
			else
			{
                _purchaseButton.interactable = false;
                _priceLabel.color = Color.white;
            }
        }

        private void SetData(GachaSpinStaticModel gachaSpinModel)
        {
            // The title uses the raw index and the panel sprite uses the index plus one: index 0
            // gives "UI_GACHA_TITLE_0" and "tab_gacha_1".
            string key = "UI_GACHA_TITLE_" + gachaSpinModel.visual_index;
            string tiername = Language.Get(key, "UI");
            _titleLabel.text = tiername;

            SetButtonPrice(gachaSpinModel.amount);
            string desc = Language.Get("UI_GACHA_DESC", "UI");
            _descLabel.text = string.Format(desc, tiername);

            _panelImage.sprite = _assetProvider.ProvideResourceByName<Sprite>("tab_gacha_" + (gachaSpinModel.visual_index + 1));

            SetAmountValues(gachaSpinModel);
            SetHandlers();
        }

		private void SetHandlers()
		{
            // Runs on each Show and clears old listeners first, so handlers are replaced, not
            // stacked.
            _purchaseButton.onClick.RemoveAllListeners();
            _purchaseButton.onClick.AddListener(OnPurchaseButtonClick);

            _backgroundButton.onClick.RemoveAllListeners();
            _backgroundButton.onClick.AddListener(() => 
            {
                Hide();
            });
		}

        private void SetAmountValues(GachaSpinStaticModel gachaSpinModel)
        {
            // Widget i shows rarity i. A widget is hidden when the model has no entry for it or
            // the amount is zero or less; with {3, 0} and three widgets, only widget 0 shows 3.
            for (int i = 0; i < _researchAmountWidgets.Length; i++)
            {
                if (gachaSpinModel.amount_by_rarity.Length <= i || gachaSpinModel.amount_by_rarity[i] <= 0)
                {
                    _researchAmountWidgets[i].gameObject.SetActive(false);
                }
                else
                {
                    _researchAmountWidgets[i].gameObject.SetActive(true);
                    int amountRarity = gachaSpinModel.amount_by_rarity[i];
                    
                    _researchAmountWidgets[i].SetValues(i, amountRarity);
                }
            }
        }
        
		#region ANALYTICS

        private void SendGemsSpentAnalytic(string spinID, int gemsAmount)
		{
            // Records a sink of gemsAmount "gems" under category "SPIN", with the spin id as the
            // item.
            ResourceEvent resEvent = new ResourceEvent(ResourceEvent.EType.Sink, "SPIN", spinID, gemsAmount, "gems");
            _analytics.SendEvent(resEvent);
        }

        private void SendSpinAnalytic(string spinID) 
        {
            // Sends the spin id as the event's only extra value and an empty parameter dictionary.
            DesignEvent newEvent = new DesignEvent("SpinPurchased", new Dictionary<string, string>(), new string[] { spinID });
            _analytics.SendEvent(newEvent);
        }
		#endregion

		#endregion
	}
}
