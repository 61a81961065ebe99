/*
 * Adds a second button to LabelPopup. Initialize runs before each showing, and removing each
 * listener before adding it keeps one listener per button however often it runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Popups
{
    /// <summary>
    /// Question with accept and cancel buttons; either one closes the popup, then runs its
    /// callback.
    /// </summary>
    public class BinaryChoicePopup : LabelPopup
    {
        [SerializeField] private Button _acceptButton;
        [SerializeField] private Button _cancelButton;

        public Action OnAccept { get; set; }

        public Action OnCancel { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            _acceptButton.onClick.RemoveListener(OnAcceptClicked);
            _acceptButton.onClick.AddListener(OnAcceptClicked);
            _cancelButton.onClick.RemoveListener(OnCancelClicked);
            _cancelButton.onClick.AddListener(OnCancelClicked);
        }

        private void OnAcceptClicked()
        {
            // Close goes through LabelPopup.Close, so OnClose fires before OnAccept; OnCancel is
            // ordered the same way.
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
