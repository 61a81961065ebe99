using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zaltanix.IdleMarket.Model;
using Zaltanix.IdleMarket.UI.Widgets;
using Zenject;

namespace Zaltanix.IdleMarket.UI
{
    /// <summary>
    /// The shop: one ShopGachaWidget per gacha spin of the static data, whose button opens the
    /// spin's ShopGachaInfoView.
    /// </summary>
    public class ShopMenu : MarketMenu
    {
        [SerializeField] private ShopGachaWidget[] _gachaWidgets = new ShopGachaWidget[0];
        /// <summary>
        /// The button of each gacha widget, in the same order.
        /// </summary>
        [SerializeField] private Button[] _gachaButtons = new Button[0];
        [SerializeField] private ShopGachaInfoView _gachaInfoView;
        /// <summary>
        /// One widget per gem pack of the static in-apps, each with its buy button in the same order.
        /// </summary>
        [SerializeField] private ShopInAppWidget[] _inAppWidgets = new ShopInAppWidget[0];
        [SerializeField] private Button[] _inAppButtons = new Button[0];

        [Inject] private MarketGameStaticModel _staticModel;

        /// <summary>
        /// Widgets beyond the spins' count are hidden.
        /// </summary>
        protected override void InitializeInternal()
        {
            var spins = _staticModel.GachaSpins;
            for (int i = 0; i < _gachaWidgets.Length; i++)
            {
                bool used = i < spins.Count;
                _gachaWidgets[i].gameObject.SetActive(used);
                _gachaButtons[i].gameObject.SetActive(used);
                if (used)
                {
                    var spin = spins[i];
                    _gachaWidgets[i].SetGacha(spin);
                    _gachaButtons[i].onClick.AddListener(() => _gachaInfoView.Show(spin));
                }
            }
            _gachaInfoView.HideInmediatly();

            var packs = _staticModel.InApps.Where(inApp => inApp.GetResourceType() == "gems").ToList();
            for (int i = 0; i < _inAppWidgets.Length; i++)
            {
                bool used = i < packs.Count;
                _inAppWidgets[i].gameObject.SetActive(used);
                _inAppButtons[i].gameObject.SetActive(used);
                if (used)
                {
                    _inAppWidgets[i].SetInApp(packs[i]);
                    _inAppButtons[i].onClick.AddListener(_inAppWidgets[i].BuyInApp);
                }
            }
        }

        /// <summary>
        /// Prices are redrawn, since the gems may have changed.
        /// </summary>
        protected override void Refresh()
        {
            foreach (var widget in _gachaWidgets)
            {
                widget.Refresh();
            }
            foreach (var widget in _inAppWidgets)
            {
                widget.Refresh();
            }
        }

        /// <summary>
        /// Closing the shop closes an open spin's panel too.
        /// </summary>
        protected override Sequence HideAnimatedInternal(float duration = 0.2f)
        {
            _gachaInfoView.HideInmediatly();
            return base.HideAnimatedInternal(duration);
        }
    }
}
