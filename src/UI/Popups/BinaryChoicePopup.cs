using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Question with accept and cancel buttons; either one closes the popup, then runs its
    /// callback.
    /// </summary>
    public class BinaryChoicePopup : MarketPopup
    {
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _descriptionLabel;
        [SerializeField] private Button _acceptButton;
        [SerializeField] private Button _cancelButton;

        public string TitleKey { get; set; }

        public string DescriptionKey { get; set; }

        public Action OnAccept { get; set; }

        public Action OnCancel { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            _titleLabel.text = Language.Get(TitleKey, "UI");
            _descriptionLabel.text = Language.Get(DescriptionKey, "UI");
            _acceptButton.onClick.RemoveListener(OnAcceptClicked);
            _acceptButton.onClick.AddListener(OnAcceptClicked);
            _cancelButton.onClick.RemoveListener(OnCancelClicked);
            _cancelButton.onClick.AddListener(OnCancelClicked);
        }

        public override void Dispose()
        {
            base.Dispose();
            _acceptButton.onClick.RemoveListener(OnAcceptClicked);
            _cancelButton.onClick.RemoveListener(OnCancelClicked);
        }

        private void OnAcceptClicked()
        {
            Close();
            OnAccept?.Invoke();
        }

        private void OnCancelClicked()
        {
            Close();
            OnCancel?.Invoke();
        }
    }
}
