/*
 * Fills the extra labels of a research widget whose research is shown in 3D. It sets the
 * next-level text and the tier name and color, and asks the injected camera to show the research
 * model. Dispose hides that model again.
 */
using Zaltanix.Core.Game.Utils;
using Zaltanix.IdleMarket.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class EpicResearch3DView : EpicResearchWidgetBase
    {
        [Inject] private EpicResearchCamera _epicResearchCamera;

        [SerializeField] private TextMeshProUGUI _levelValueOnSliderLabel;
        [SerializeField] private TextMeshProUGUI _rarityLabel;
        
        protected override void RefreshData()
        {
            base.RefreshData();

            int level = _dynamicModel != null ? _dynamicModel.level : 0;
            _bonusLabel.text = _staticModel.GetDescriptionBonus(level);

            string levelFormat = Language.Get("UI_PARKING_LEVEL", "UI");

            // The slider label shows the next level, clamped to the last index of TokensNeeded, or
            // the max text once that index is reached. With 5 entries, level 2 shows 3 and level 4
            // shows max.
            int fakeLevel = Mathf.Clamp(level + 1, 0, _staticModel.TokensNeeded.Length - 1);
            string maxString = Language.Get("UI_MAX", "UI");
            bool isMax = level >= _staticModel.TokensNeeded.Length - 1;

            _levelValueOnSliderLabel.text = string.Format(levelFormat, isMax ? maxString : fakeLevel.ToString());

            // Tiers are clamped to 0 to 3, so only four tier text and color keys are ever looked
            // up.
            int tierIndex = Mathf.Clamp(_staticModel.tier, 0, 3);
            _rarityLabel.text = Language.Get("UI_TIER_"  + tierIndex, "UI");
            _rarityLabel.color = _colorLibrary.GetAssociatedColor("premium_research_widget_tier_" + tierIndex);

            // The flag is true for level 0, which also covers a research the player does not own.
            _epicResearchCamera.Show(_staticModel.id, level == 0);
        }

        public void Dispose()
        {
            _epicResearchCamera.Hide();
        }
    }
}
