using System;
using TMPro;
using UnityEngine;

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Title and text from localization keys (category "UI"), with a close button.
    /// </summary>
    public class LabelPopup : MarketPopup
    {
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _descriptionLabel;

        public string TitleKey { get; set; }

        public string DescriptionKey { get; set; }

        /// <summary>
        /// Invoked when the popup is closed, after the close request.
        /// </summary>
        public Action OnClose { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            _titleLabel.text = Language.Get(TitleKey, "UI");
            _descriptionLabel.text = Language.Get(DescriptionKey, "UI");
        }

        public override void Close()
        {
            base.Close();
            OnClose?.Invoke();
        }
    }
}
