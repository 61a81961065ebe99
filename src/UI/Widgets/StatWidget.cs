/*
 * Write-only stat display: setting color tints the background, icon and label together, and
 * setting text changes only the label.
 */
using Zaltanix.IdleMarket.UI.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI.Widgets
{
	public class StatWidget : MonoBehaviour
	{
		#region PROPERTIES

		[SerializeField] private Image _background;
		[SerializeField] private Image _icon;
		[SerializeField] private TextMeshProUGUI _valueLabel;

		public Color color
		{
			set 
			{ 
				_background.color = value; 
				_icon.color = value; 
				_valueLabel.color = value; 
			}
		}

		public string text
		{
			set { _valueLabel.text = value; }
		}

		#endregion
	}
}
