/*
 * One row in the evolution menu, describing one level in relation to the player's current
 * evolution. Initialize picks one of four looks. A past level shows as sold, and the current level
 * shows its bonus. The next level, unless the current one is the maximum, shows its bonus, price
 * and a buy button. Any other level shows a locked placeholder. Refresh swaps the buy button
 * sprite based on whether the level can be bought. OnEvolutionButtonClick passes the level index
 * to the stored callback at most once per Initialize.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI.Factories;
using Zaltanix.IdleMarket.Utils;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Evolution
{
    public class EvolutionWidget : MonoBehaviour
    {
        [SerializeField]
        Image islandIcon;
        [SerializeField]
        TextMeshProUGUI islandName;
        [SerializeField]
        TextMeshProUGUI islandDescription;
        [SerializeField]
        TextMeshProUGUI earnsMultiplierLabel;
        [SerializeField]
        GameObject earnsGO;

        [SerializeField]
        Button buyButton;
        [SerializeField]
        TextMeshProUGUI buyPrice;
        [SerializeField]
        Image buyButtonBackground;

        [SerializeField]
        GameObject soldIcon;
        [SerializeField]
        GameObject currentIcon;

        [SerializeField]
        Sprite availableColor;
        [SerializeField]
        Sprite unavailableColor;

        /// <summary>
        /// Set only in the next-level branch; every other look stores null, so clicks there do
        /// nothing.
        /// </summary>
        private Action<int> onButtonClick;
        private int index;
        private bool canPurchase;
        /// <summary>
        /// Cleared by each Initialize, so one click is accepted per setup.
        /// </summary>
        private bool buttonClicked;

        public void Initialize(int index, int currentIndex, int maxIndex, IAssetProvider assetProvider, double multiplier, double price, bool canPurchase, Action<int> onButtonClick)
        {
            this.index = index;
            this.canPurchase = canPurchase;
            buttonClicked = false;

            if (index < currentIndex)
            {
                islandName.text = Language.Get($"TITLE_{index}", "EVOLUTIONS");
                islandDescription.text = Language.Get($"DESCRIPTION_{index}", "EVOLUTIONS");
                islandIcon.sprite = assetProvider.ProvideResourceByName<Sprite>($"icon_island_{index}");

                soldIcon.SetActive(true);
                currentIcon.SetActive(false);
                earnsGO.SetActive(false);
                buyButton.gameObject.SetActive(false);

                this.onButtonClick = null;
                
            }
            else if (index == currentIndex)
            {
                islandName.text = Language.Get($"TITLE_{index}", "EVOLUTIONS");
                islandDescription.text = Language.Get($"DESCRIPTION_{index}", "EVOLUTIONS");
                islandIcon.sprite = assetProvider.ProvideResourceByName<Sprite>($"icon_island_{index}");

                soldIcon.SetActive(false);
                currentIcon.SetActive(true);
                earnsGO.SetActive(true);
                buyButton.gameObject.SetActive(false);

                // Turns the multiplier into a percentage bonus; e.g. 1.5 becomes +50, shown as
                // "+50%".
                double value = multiplier * 100 - 100;

                earnsMultiplierLabel.text = "+" + value.ToDotSeparated("N0") + "%";
                buyPrice.text = ExtensionsUtil.ToShortUnitWithUnits(price);

                this.onButtonClick = null;
            }
            else if (index == currentIndex + 1 && currentIndex != maxIndex)
            {
                islandName.text = Language.Get($"TITLE_{index}", "EVOLUTIONS");
                islandDescription.text = Language.Get($"DESCRIPTION_{index}", "EVOLUTIONS");
                islandIcon.sprite = assetProvider.ProvideResourceByName<Sprite>($"icon_island_{index}");

                soldIcon.SetActive(false);
                currentIcon.SetActive(false);
                earnsGO.SetActive(true);
                buyButton.gameObject.SetActive(true);

                // The sprite starts as unavailable whatever canPurchase holds; only Refresh ever
                // applies the available sprite.
                buyButtonBackground.sprite = unavailableColor;

                double value = multiplier * 100 - 100;

                earnsMultiplierLabel.text = "+" + value.ToDotSeparated("N0") + "%";
                buyPrice.text = ExtensionsUtil.ToShortUnitWithUnits(price);

                this.onButtonClick = onButtonClick;
            }
            else
            {

                // Placeholder for levels beyond the next one: a generic title and description, a
                // locked icon and "?" as the bonus.
                islandName.text = Language.Get($"EXPLORERS_TITLE", "EVOLUTIONS");
                islandDescription.text = Language.Get($"EXPLORERS_DESCRIPTION", "EVOLUTIONS");
                islandIcon.sprite = assetProvider.ProvideResourceByName<Sprite>("icon_island_locked");

                soldIcon.SetActive(false);
                currentIcon.SetActive(false);
                earnsGO.SetActive(true);
                earnsMultiplierLabel.text = "?";
                buyButton.gameObject.SetActive(false);

                this.onButtonClick = null;
            }
        }

        public void Refresh(bool canPurchase)
        {
            // Stores the flag so that clicks are checked against it too, not only the sprite.
            this.canPurchase = canPurchase;
            if (canPurchase)
                buyButtonBackground.sprite = availableColor;
            else
                buyButtonBackground.sprite = unavailableColor;
        }

        public void OnEvolutionButtonClick()
        {
            // A click counts only with a callback set (next level only), the level affordable, and
            // no earlier accepted click since Initialize.
            if (onButtonClick != null && canPurchase && !buttonClicked)
            {
                onButtonClick(index);
                // Further clicks are ignored until the next Initialize resets this flag.
                buttonClicked = true;
            }
        }
    }
}
