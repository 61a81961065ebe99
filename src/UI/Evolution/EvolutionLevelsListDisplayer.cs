/*
 * Shows a horizontal row of evolution-level nodes and highlights the evolution of the market model
 * it displays. Initialization collects the child nodes, shows each one's index and shrinks every
 * node to its inactive size. Showing a model first deselects the node picked last, then enlarges
 * the node for the model's evolution, moves the pagination indicator, scrolls the list and updates
 * a position label.
 */
using Zaltanix.Core.Game.AssetsProviders;
using Zaltanix.IdleMarket.Market;
using Zaltanix.IdleMarket.UI.Pagination;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Evolution
{
    public class EvolutionLevelsListDisplayer : DisplayerBase<MarketModel>
    {
        [SerializeField] PaginationIndicator _paginationIndicator = null;
        [SerializeField] ScrollRect _scroll = null;
        [SerializeField] TextMeshProUGUI _scrollIndexLabel = null;

        /// <summary>
        /// Filled in InitializeInternal in child order, inactive children included, so a node's
        /// array position is the level it shows.
        /// </summary>
        protected EvolutionLevelsListNodeDisplayer[] _nodes = null;
        public int CurrentSelectedIndex { get; private set; }
        
        [Inject] protected MarketSystem MarketSystem { get; private set; }

        protected override void InitializeInternal()
        {
            _paginationIndicator.Initialize();

            _nodes = GetComponentsInChildren<EvolutionLevelsListNodeDisplayer>(true);
            for (int i = 0; i < _nodes.Length; i++)
            {
                EvolutionLevelsListNodeDisplayer node = _nodes[i];
                node.Show(i);
                node.AsInactive(0.4f);
            }

            // -1 means nothing is selected, and DeselectNode ignores it, so the first ShowInternal
            // deselects no node.
            CurrentSelectedIndex = -1;
        }
        
        protected override void ShowInternal(MarketModel element)
        {
            DeselectCurrent(0.4f);
            Select(element.evolution, 0.4f);
        }

        public void Select(int evolutionLevel, float duration = 0.4f)
        {
            _nodes[evolutionLevel].AsActive(0.4f);
            _paginationIndicator.ActivateNode(evolutionLevel, duration);

            // Maps the level onto the 0..1 scroll range; e.g. level 2 with a max of 4 gives 0.5,
            // which scrolls halfway.
            float normalizedPosition = (float)evolutionLevel / MarketSystem.MaxEvolutionLevel;
            _scroll.DOHorizontalNormalizedPos(normalizedPosition, duration, false);

            CurrentSelectedIndex = evolutionLevel;

            RefreshIndexLabel();
        }

        public void DeselectCurrent(float duration = 0.4f)
        {
            _paginationIndicator.DeactivateCurrentNode(duration);
            DeselectNode(CurrentSelectedIndex, duration);
        }

        private void DeselectNode(int nodeIndex, float duration)
        {
            // These two guards cover the -1 no-selection state and any index past the end of the
            // node array.
            if (nodeIndex < 0)
                return;

            if (nodeIndex >= _nodes.Length)
                return;

            _nodes[nodeIndex].AsInactive(duration);
        }

        private void RefreshIndexLabel()
        {
            // Shows the one-based position over the number of levels; e.g. index 2 with a max
            // level of 4 reads "3/5".
            _scrollIndexLabel.text = $"{CurrentSelectedIndex + 1}/{MarketSystem.MaxEvolutionLevel + 1}";
        }
    }
}
