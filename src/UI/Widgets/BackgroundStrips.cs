/*
 * Paints the Strip components found under a container in alternating even and odd colors and
 * animates their expansion and shrinking together. Initialize must run first, because SetColors,
 * Expand and Shrink all index the cached strip array. Expand and Shrink reapply the stored colors,
 * then place every strip tween at time zero of one DOTween sequence, so the strips move in
 * parallel.
 */
using DG.Tweening;
using UnityEngine;

namespace Zaltanix.IdleMarket.UI.Widgets {
	public class BackgroundStrips : MonoBehaviour {

		[Header("References")]
		[SerializeField]
		private Transform _headerStripsContainer = null;

		[Header("Parameters")]
		public Color evenColor;
		public Color oddColor;

		private Strip[] _strips;

		public void Initialize() {
			// The order of this array sets the colors: indices 0, 2, 4 get evenColor and 1, 3, 5
			// get oddColor.
			_strips = _headerStripsContainer.GetComponentsInChildren<Strip>();
			for (int i = 0; i < _strips.Length; i++) {
				_strips[i].Initialize();
				_strips[i].color = i % 2 == 0 ? evenColor : oddColor;
			}

			foreach (Strip strip in _strips) {
				strip.Initialize();
			}
		}

		public void SetColors(Color evenColor, Color oddColor) {
			// The colors are stored as well as applied, because Expand and Shrink repaint with the
			// stored fields.
			this.evenColor = evenColor;
			this.oddColor = oddColor;

			for (int i = 0; i < _strips.Length; i++) {
				_strips[i].color = i % 2 == 0 ? evenColor : oddColor;
			}
		}

		public Sequence Expand(float height, float duration = 0.2f) {
			Sequence sequence = DOTween.Sequence();
			for (int i = 0; i < _strips.Length; i++) {
				_strips[i].color = i % 2 == 0 ? evenColor : oddColor;
				// Every tween starts at time zero, so the strips play at once and the sequence
				// lasts as long as the longest strip tween.
				sequence.Insert(0f, _strips[i].Expand(height, duration));
			}

			return sequence;
		}

		public Sequence Shrink(float height, float duration = 0.2f) {
			Sequence sequence = DOTween.Sequence();
			// The loop runs backwards, but every tween is still inserted at time zero, so all
			// strips start together.
			for (int i = _strips.Length - 1; i >= 0; i--) {
				_strips[i].color = i % 2 == 0 ? evenColor : oddColor;
				sequence.Insert(0f, _strips[i].Shrink(height, duration));
			}

			return sequence;
		}
	}
}
