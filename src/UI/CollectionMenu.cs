/*
 * Turns the static research list into cards once, at initialization: each research goes into a
 * group widget keyed by its shop id, and each card gets ShowResearch as its click callback.
 * Refresh later redraws the existing groups and cards without rebuilding them. Both startup and
 * hiding the menu pass through HideResearch, so the detail panels are closed whenever the menu
 * opens again.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.UI.Widgets;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    /// <summary>
    /// The premium research collection: a group per shop (and one for the researches of no shop)
    /// holding a card per research; a card opens the research's 3D view and description.
    /// </summary>
    public class CollectionMenu : MarketMenu
    {
        /// <summary>
        /// Key for researches whose shop is "none"; it shares the group dictionary with the shop
        /// ids.
        /// </summary>
        private const string GENERAL_GROUP = "GENERAL";

        [SerializeField] private RectTransform _content;
        [SerializeField] private EpicResearchGroupWidget _groupTemplate;
        [SerializeField] private EpicResearchWidget _widgetTemplate;
        [SerializeField] private EpicResearch3DView _researchView;
        [SerializeField] private EpicResearchView _researchInfo;

        [Inject] private MarketGameStaticModel _staticModel;
        [Inject] private DiContainer _container;

        private readonly Dictionary<string, EpicResearchGroupWidget> _groups = new Dictionary<string, EpicResearchGroupWidget>();
        private readonly List<EpicResearchWidget> _widgets = new List<EpicResearchWidget>();

        /// <summary>
        /// Cards are named by research id and groups by shop id, in the static data's order.
        /// </summary>
        protected override void InitializeInternal()
        {
            // The templates stay inactive so only their clones show; each clone is activated right
            // after it is made.
            _groupTemplate.gameObject.SetActive(false);
            _widgetTemplate.gameObject.SetActive(false);
            foreach (var research in _staticModel.Researches)
            {
                bool hasShop = research.shop != "none";
                string groupId = hasShop ? research.shop : GENERAL_GROUP;
                // Groups are made on the first research of each shop, so their order follows first
                // appearance: shops A, none, A, B give groups A, GENERAL, B.
                if (!_groups.TryGetValue(groupId, out var group))
                {
                    group = _container.InstantiatePrefabForComponent<EpicResearchGroupWidget>(_groupTemplate, _content);
                    group.name = groupId;
                    group.gameObject.SetActive(true);
                    // _groups.Count, read before the Add below, is the new group's position: 0, 1,
                    // 2 in that example.
                    group.SetResearchGroup(groupId, hasShop, _groups.Count);
                    _groups.Add(groupId, group);
                }

                // Instantiated through the container so the clone's injected fields are filled.
                var widget = _container.InstantiatePrefabForComponent<EpicResearchWidget>(_widgetTemplate, group.GetContainerTransform());
                widget.name = research.id;
                widget.gameObject.SetActive(true);
                widget.SetResearch(research.id);
                widget.SetClickCallback(ShowResearch);
                _widgets.Add(widget);
            }
            // The menu starts with the detail panels closed.
            HideResearch();
        }

        /// <summary>
        /// Re-reads the player's researches, which a gacha spin may have raised.
        /// </summary>
        protected override void Refresh()
        {
            foreach (var group in _groups.Values)
            {
                group.RefreshVisuals();
            }
            foreach (var widget in _widgets)
            {
                widget.RefreshModels();
                widget.RefreshVisuals();
            }
        }

        protected override Sequence HideAnimatedInternal(float duration = 0.2f)
        {
            // Any open research panel is closed before the menu's own hide sequence is returned.
            HideResearch();
            return base.HideAnimatedInternal(duration);
        }

        private void ShowResearch(string id)
        {
            _researchView.gameObject.SetActive(true);
            _researchView.SetResearch(id);
            _researchView.RefreshVisuals();
            _researchInfo.gameObject.SetActive(true);
            _researchInfo.RefreshData(_staticModel.GetResearch(id));
        }

        private void HideResearch()
        {
            _researchView.Dispose();
            _researchView.gameObject.SetActive(false);
            _researchInfo.gameObject.SetActive(false);
        }
    }
}
