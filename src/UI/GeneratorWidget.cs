/*
 * Writes a generator's level, price and per-second production into three UI Text fields; price and
 * production use currency formatting, and production gets a "/s" suffix.
 */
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
			// "C" uses the current culture's currency format.
			_textPrice.text = string.Format("{0:C}", price);
		}

		public void SetProduction(double production)
		{
			_textProduction.text = string.Format("{0:C}", production) + "/s";
		}
	}
}
