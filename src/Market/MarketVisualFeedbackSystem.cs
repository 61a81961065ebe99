using DG.Tweening;
using TMPro;
using Zaltanix.IdleMarket.Utils;
using UnityEngine;

namespace Zaltanix.IdleMarket.Market
{
    /// <summary>
    /// Floating "+money" labels over the market.
    /// </summary>
    public class MarketVisualFeedbackSystem : MonoBehaviour
    {
        /// <summary>
        /// Label cloned for each feedback; without one nothing is shown.
        /// </summary>
        [SerializeField] private TextMeshPro _labelPrefab;
        [SerializeField] private float _rise = 2f;

        /// <summary>
        /// Shows the amount at the position, rising for the duration, then removes it.
        /// </summary>
        public void ShowMoneyFeedback(double money, Vector3 worldPosition, float duration)
        {
            if (_labelPrefab == null)
            {
                return;
            }

            var label = Instantiate(_labelPrefab);
            label.transform.position = worldPosition;
            label.text = "+" + money.ToDotSeparated("N0");
            // The label has no parent, so its local height is its world height.
            label.transform.DOLocalMoveY(worldPosition.y + _rise, duration)
                .SetId("Gameplay")
                .OnComplete(() => Destroy(label.gameObject));
        }
    }
}
