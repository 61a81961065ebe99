/*
 * Shop-list button for one gacha spin. SetGacha stores the model and draws it at once. Refresh
 * redraws the title from visual_index and the price, colored against the player's gems, so it can
 * be called again after the balance changes.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.Core.Game.Utils;
using Zaltanix.Core.Game.Utils.ExtensionMethods;
using Zaltanix.IdleMarket.UI.Buttons;
using zaltanix.corebase;
using zaltanix.corebase.user;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Widgets
{
	public class ShopGachaWidget : MonoBehaviour
	{
        #region REFERENCES

        [Inject] private IAssetProvider _assetProvider;
        [Inject] private IColorLibrary _colorLibrary;
        [Inject] private UserController _userController;

        #endregion

        #region PROPERTIES

        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _priceLabel;
        [SerializeField] private Image _buttonBackground;

        private GachaSpinStaticModel _gachaSpin;
		
        #endregion
        #region PUBLIC_METHODS
		
		public void SetGacha(GachaSpinStaticModel gachaSpin)
		{
            _gachaSpin = gachaSpin;
            Refresh();
        }

        public void Refresh()
        {
            // Does nothing until SetGacha has supplied a model.
            if (_gachaSpin == null)
                return;

            SetData(_gachaSpin.visual_index, _gachaSpin.amount);
        }

		#endregion

		#region PRIVATE_METHODS

		private void SetButtonPrice(int amount)
        {
            _priceLabel.text = amount.ToDotSeparated();
            // When gems are at least the price, the background is yellow with the premium label
            // color; otherwise it is grey with white. The button's interactability is never set
            // here.
            if (_userController.GetResourceAmount("gems") >= amount)
            {
                _priceLabel.color = _colorLibrary.GetAssociatedColor("PriceLabelPremium");
                _buttonBackground.sprite = _assetProvider.ProvideResourceByName<Sprite>("button_yellow");
            }
            else
            {
                _priceLabel.color = Color.white;
                _buttonBackground.sprite = _assetProvider.ProvideResourceByName<Sprite>("button_grey");
            }
        }

        private void SetData(int tier, int priceAmount)
        {
            SetButtonPrice(priceAmount);
            // The tier number is appended as-is, so tier 2 reads "UI_GACHA_TITLE_2".
            string key = "UI_GACHA_TITLE_" + tier;
            _titleLabel.text = Language.Get(key, "UI");
        }
        
        #endregion
    }
}
