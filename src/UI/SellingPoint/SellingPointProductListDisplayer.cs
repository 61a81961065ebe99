/*
 * Shows one row per product of a GeneratorModel, reusing the SellingPointProductListNode rows
 * placed under the serialized containers. InitializeInternal collects and hides those rows.
 * ShowInternal adds rows when the model has more products than there are rows, shows and fills the
 * first ProductsCount rows, and hides the rest. Refresh and Clean forward to the rows, so both
 * need InitializeInternal to have run first.
 */
using System.Collections.Generic;
using Zaltanix.IdleMarket.Generators;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.UI.SellingPoint
{
    public class SellingPointProductListDisplayer : DisplayerBase<GeneratorModel>
    {
        /// <summary>
        /// The first container also serves as the template that CreateNode clones, so this list
        /// must not be empty if a model can need more rows.
        /// </summary>
        [SerializeField] private List<Transform> _productsContainer = new List<Transform>();
        
        private SellingPointProductListNode _nodePrefab;
        private List<SellingPointProductListNode> _nodes;
        
        [Inject] protected DiContainer Container { get; private set; }
        
        protected override void InitializeInternal()
        {
            _nodes = new List<SellingPointProductListNode>();
            
            for (int i = 0; i < _productsContainer.Count; i++)
            {
                // The default GetComponentsInChildren call skips inactive objects, so only rows
                // active in the scene are collected; each is hidden until a model shows it.
                SellingPointProductListNode[] nodes = _productsContainer[i].GetComponentsInChildren<SellingPointProductListNode>();
                foreach (SellingPointProductListNode node in nodes)
                {
                    if (_nodePrefab == null)
                    {
                        _nodePrefab = node;
                    }
                    
                    RegisterNode(node);
                    HideNode(node);
                }
            }
        }

        protected override void ShowInternal(GeneratorModel element)
        {
            for (int i = 0; i < element.ProductsCount; i++)
            {
                // A clone can add several rows at once, and all of them are registered. For
                // example, with 2 rows and 5 products, i = 2 adds 2 rows (4 in total) and i = 4
                // adds 2 more (6), and row 5 is then hidden below.
                if (i >= _nodes.Count)
                {
                    SellingPointProductListNode[] nodes = CreateNode();
                    for (int j = 0; j < nodes.Length; j++)
                    {
                        RegisterNode(nodes[j]);
                    }
                }
                
                SellingPointProductListNode node = _nodes[i];
                ShowNode(node);
                node.ShowProduct(element, i);
            }

            for (int i = element.ProductsCount; i < _nodes.Count; i++)
            {
                SellingPointProductListNode node = _nodes[i];
                HideNode(node);
            }
        }

        public override void Refresh()
        {
            // Indexes only the first ProductsCount rows, which relies on ShowInternal having grown
            // the list for the current model.
            for (int i = 0; i < model.ProductsCount; i++)
            {
                _nodes[i].Refresh();
            }
        }

        public void Clean()
        {
            foreach (SellingPointProductListNode node in _nodes)
            {
                node.Clean();
            }
        }
        
        /// <summary>
        /// Clones the whole first container next to it. The clones are made by Instantiate rather
        /// than by the container, so they are injected here to receive their injected members.
        /// </summary>
        private SellingPointProductListNode[] CreateNode()
        {
            SellingPointProductListNode[] nodes = Instantiate(_productsContainer[0], _productsContainer[0].parent).GetComponentsInChildren<SellingPointProductListNode>();
            foreach (SellingPointProductListNode node in nodes)
            {
                Container.InjectGameObject(node.gameObject);
            }
            return nodes;
        }
        
        private void RegisterNode(SellingPointProductListNode node)
        {
            _nodes.Add(node);
        }
        
        private void ShowNode(SellingPointProductListNode node)
        {
            node.gameObject.SetActive(true);
        }
        
        private void HideNode(SellingPointProductListNode node)
        {
            node.gameObject.SetActive(false);
        }
    }
}
