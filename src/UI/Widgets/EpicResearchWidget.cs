/*
 * A clickable research card built on the shared research widget base. It adds a figure image that
 * is gray until the research is owned. When pressed, it reports its research id through a
 * callback. It hides itself while its linked shop is unbuilt. RefreshData shows the bonus value
 * for the current level and loads the figure sprite, and Clean releases that sprite.
 */
using System;
using Zaltanix.IdleMarket.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class EpicResearchWidget : EpicResearchWidgetBase
    {
        [SerializeField] private Image _figureIcon;
        [SerializeField] private Material _grayMaterial;
        [SerializeField] private Material _uiMaterial;
        [SerializeField] private Button _openButton;

        private Action<string> _onClick;

        public void SetClickCallback(Action<string> callback)
        {
            _onClick = callback;
            SubscribeEvents();
        }

        private void SubscribeEvents()
        {
            // Clearing the listeners first means repeated SetClickCallback calls leave one
            // listener on the button, not several.
            _openButton.onClick.RemoveAllListeners();
            _openButton.onClick.AddListener(OnWidgetButtonClicked);
        }

        private void OnWidgetButtonClicked()
        {
            // With no callback set, a press does nothing.
            if (_onClick != null)
                _onClick(_staticModel.id);
        }

        public override void RefreshVisuals()
        {
            base.RefreshVisuals();
            
            if (_staticModel == null)
            {
                return;
            }

            // A research tied to no shop keeps its current active state.
            if (_staticModel.shop != "none")
            {
                gameObject.SetActive(_marketSystem.HasShopBeenBuilded(_staticModel.shop));
            }
        }

        public void Clean()
        {
            _figureIcon.UnloadSpriteFromResources();
        }

        protected override void RefreshData()
        {
            base.RefreshData();
            // An unowned research shows the bonus for level 1 here, whereas the 3D view uses level
            // 0 in the same case.
            int level = _dynamicModel != null ? _dynamicModel.level : 1;
            _bonusLabel.text = _staticModel.GetBonusValue(level, true);
            _figureIcon.LoadSpriteFromResources("ThemePark/Figures/", _staticModel.icon);
        }

        protected override void SetColorsAsNotPurchased()
        {
            base.SetColorsAsNotPurchased();
            _figureIcon.material = _grayMaterial;
        }

        protected override void SetColorsAsPurchased()
        {
            base.SetColorsAsPurchased();
            _figureIcon.material = _uiMaterial;
        }

        /// <summary>
        /// Reuses the current sprite when its name matches; otherwise it unloads the old sprite
        /// from Resources and loads the new one from ThemePark/Figures.
        /// </summary>
        private Sprite LoadIcon(string iconName)
        {
            Sprite sprite;
            if (_figureIcon.sprite != null && _figureIcon.sprite.name == iconName)
            {
                sprite = _figureIcon.sprite;
            }
            else
            {
                if (_figureIcon.sprite != null)
                {
                    Resources.UnloadAsset(_figureIcon.sprite);
                }

                sprite = Resources.Load<Sprite>("ThemePark/Figures/" + iconName);
            }

            return sprite;
        }
    }
}
