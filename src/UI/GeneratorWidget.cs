using System;
using UnityEngine;
using UnityEngine.UI;

namespace Zaltanix.IdleMarket.UI
{
	public class GeneratorWidget : MonoBehaviour
	{
		[SerializeField]
		private Text _textLevel;

		[SerializeField]
		private Text _textPrice;

		[SerializeField]
		private Text _textProduction;

		public void SetLevel(int level)
		{
			_textLevel.text = "LVL: " + level;
		}

		public void SetPrice(double price)
		{
			// Convert.ToDecimal throws OverflowException for values beyond decimal range or NaN;
			// "C" uses the current culture's currency format.
			_textPrice.text = string.Format("{0:C}", Convert.ToDecimal(price));
		}

		public void SetProduction(double production)
		{
			_textProduction.text = string.Format("{0:C}", Convert.ToDecimal(production)) + "/s";
		}
	}
}
