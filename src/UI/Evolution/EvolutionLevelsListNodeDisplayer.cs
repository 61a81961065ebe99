/*
 * One node in the evolution level list. Showing a level loads the small sprite named after that
 * level into the icon, and the active and inactive states tween the icon's scale to 1 and 0.8.
 */
using Zaltanix.Core.Game.AssetsProviders;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Evolution
{
    public class EvolutionLevelsListNodeDisplayer : DisplayerBase<int>
    {
        [SerializeField] Image _icon = null;

        [Inject] protected IAssetProvider AssetProvider { get; private set; }

        protected override void ShowInternal(int element)
        {
            Sprite sprite = AssetProvider.ProvideResourceByName<Sprite>(CreateIconName(element));
            _icon.sprite = sprite;
        }

        public void AsActive(float duration = 0.4f)
        {
            _icon.transform.DOScale(1f, duration);
        }
        
        public void AsInactive(float duration = 0.4f)
        {
            _icon.transform.DOScale(0.8f, duration);
        }
        
        private static string CreateIconName(int level)
        {
            // e.g. level 3 loads "evolution_icon_small_3".
            return $"evolution_icon_small_{level}";
        }
    }
}
