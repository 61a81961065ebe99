/*
 * Heads a group of research widgets. It shows the group's localized title, exposes the container
 * that child widgets go under and, for shop groups, hides itself until that shop is built.
 */
using Zaltanix.Core.Game.Utils;
using Zaltanix.IdleMarket.Market;
using TMPro;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class EpicResearchGroupWidget : MonoBehaviour
    {
        public int CategoryIndex { get; private set; }

        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private RectTransform _researchesWidgetParent;

        [Inject] private MarketSystem _marketSystem;

        private string _groupId;
        private bool _hasShopAssociated;

        public void SetResearchGroup(string id, bool hasShopAssociated, int categoryIndex)
        {
            _groupId = id;
            _hasShopAssociated = hasShopAssociated;
            CategoryIndex = categoryIndex;
            // The group id is used both as the SHOPS localization key and as the shop id checked
            // in RefreshVisuals.
            _titleLabel.text = Language.Get(id, "SHOPS");
        }

        public RectTransform GetContainerTransform()
        {
            return _researchesWidgetParent;
        }

        public void RefreshVisuals()
        {
            // Groups without a shop are never toggled here and keep their current active state.
            if (_hasShopAssociated)
            {
                gameObject.SetActive(_marketSystem.HasShopBeenBuilded(_groupId));
            }
        }
    }
}
