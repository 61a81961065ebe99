/*
 * Draws one product of a generator: the level it requires, its bonus percentage, its icon, and
 * whether it is locked. ShowProduct stores the model and index, fills the static fields, and then
 * calls Refresh. Refresh only updates the locked state, so it can be called again as the model's
 * current product changes. Because it reads Model, it must come after ShowProduct. Clean releases
 * the loaded icon sprite.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Object = UnityEngine.Object;

namespace Zaltanix.IdleMarket.UI.SellingPoint
{
    public class SellingPointProductListNode : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _targetLevelLabel;
        [SerializeField] private TextMeshProUGUI _multiplierLabel;
        [SerializeField] private Image _icon;
        [SerializeField] private Image _lockedBackground;
        [SerializeField] private Image _unlockedBackground;
        
        [Header("Resources")]
        [SerializeField] private Material _unlockedMaterial;
        [SerializeField] private Material _lockedMaterial;
        
        [Inject] protected IAssetProvider AssetProvider { get; private set; }
        
        public GeneratorModel Model { get; private set; }
        public int ProductIndex { get; private set; }

        public void ShowProduct(GeneratorModel model, int productIndex)
        {
            Model = model;
            ProductIndex = productIndex;
            
            _targetLevelLabel.text = model.GetLevelRequiredForProduct(productIndex).ToString();
            
            // Turns the multiplier into a bonus percentage. For example, 1.25 gives 125 - 100 = 25
            // and shows "+25%", while 1.0 gives 0 and hides the badge.
            int multiplerValue = Mathf.RoundToInt(model.GetMultiplierForProduct(productIndex) * 100f - 100f);
            if (multiplerValue == 0)
            {
                // Toggles the first Image found under the label's parent, which acts as the badge
                // behind the percentage.
                _multiplierLabel.transform.parent.GetComponentInChildren<Image>().enabled = false;
                _multiplierLabel.text = "";
            }
            else
            {
                _multiplierLabel.transform.parent.GetComponentInChildren<Image>().enabled = true;
                _multiplierLabel.text = "+" + multiplerValue + "%";
            }
            
            string iconPath = model.GetIconNameForProduct(productIndex);
            _icon.LoadSpriteFromResources("ThemePark/Icons/", iconPath);
            
            Refresh();
        }

        public void Refresh()
        {
            // Products before the current one and the current one itself are shown unlocked. Later
            // ones are locked. For example, with a current index of 2, the row with index 3 gets
            // the locked material and background.
            int currentProductIndex = Model.ProductIndex;
            if (ProductIndex < currentProductIndex)
            {
                _icon.material = _unlockedMaterial;
                _lockedBackground.gameObject.SetActive(false);
                _unlockedBackground.gameObject.SetActive(true);
            }
            else if (ProductIndex > currentProductIndex)
            {
                _icon.material = _lockedMaterial;
                _lockedBackground.gameObject.SetActive(true);
                _unlockedBackground.gameObject.SetActive(false);
            }
            else
            {
                _icon.material = _unlockedMaterial;
                _lockedBackground.gameObject.SetActive(false);
                _unlockedBackground.gameObject.SetActive(true);
            }
        }
        
        public void Clean()
        {
            _icon.UnloadSpriteFromResources();
        }
    }
}
