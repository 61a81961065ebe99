/*
 * Keeps a progress widget over a generator's employee by turning a world position into an anchored
 * position on its parent canvas every LateUpdate. It also fades and scales the widget in and out.
 * AssociateWith must run before positioning starts, because it sets Generator and caches the
 * canvas rect and its half size. Clean clears Generator, and LateUpdate then returns early, so the
 * widget stops following.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zaltanix.IdleMarket.Generators;

namespace Zaltanix.IdleMarket.UI.Widgets {
	[RequireComponent(typeof(CanvasGroup))]
	public class EmployeeProgressWidget : MonoBehaviour, IEmployeeProgressWidget {
		[SerializeField]
		private Slider _progressSlider = null;

		[SerializeField]
		private Vector2 _offset = Vector2.zero;

		[SerializeField]
		private CanvasGroup _canvasGroup = null;

		[SerializeField]
		private RectTransform _rectTransform = null;

		public Camera RaycastCamera;
	
		public GeneratorView Generator { get; private set; }

		public int EmployeeIndex { get; private set; }

		private Vector2 _screenPoint = Vector2.zero;
		private Vector2 _uiOffset;
		private RectTransform _canvasRect;

		#region IEmployeeProgressWidget

		public void AssociateWith(GeneratorView generator, int employeeIndex) {
			Generator = generator;
			EmployeeIndex = employeeIndex;

			// The slider is reset to full because widgets are reused from a pool.
			_progressSlider.value = 1f;

			Canvas canvas = GetComponentInParent<Canvas>();
			_canvasRect = canvas.GetComponent<RectTransform>();
			// The offset is half the canvas size, for example (540, 960) for a 1080 by 1920
			// canvas.
			_uiOffset = new Vector2(_canvasRect.sizeDelta.x * 0.5f, _canvasRect.sizeDelta.y * 0.5f);
		}

		public void Clean() {
			Generator = null;
			EmployeeIndex = -1;
		}

		public void SetProgress(float value) {
		}

		public Sequence Show(float duration = 0.2f) {
			Sequence sequence = DOTween.Sequence().SetId("Gameplay");
			sequence.Append(_canvasGroup.DOFade(1f, duration));
			// The scale tween is inserted at time zero so it runs alongside the fade.
			sequence.Insert(0f, _rectTransform.DOScale(Vector3.one, duration));
			return sequence;
		}

		public Sequence Hide(float duration = 0.2f) {
			Sequence sequence = DOTween.Sequence().SetId("Gameplay");
			// With a zero duration only the scale is set; the alpha is left as it is, and the
			// returned sequence is empty.
			if (duration > 0f) {
				sequence.Append(_canvasGroup.DOFade(0f, duration));
				sequence.Insert(0f, _rectTransform.DOScale(Vector3.zero, duration));
			} else {
				_rectTransform.localScale = Vector3.zero;
			}
			return sequence;
		}

		/// <summary>
		/// Running in LateUpdate means the position is read after objects have moved in Update.
		/// </summary>
		private void LateUpdate() {
			if (Generator == null) {
				return;
			}

			string templateId = Generator.GetModel().templateId;
			// Shooting gallery generators supply a position per employee, while others use one
			// shared widget position; both fall back to the employee's own position when no
			// position is given.
			if (templateId != "SHOOTING_GALLERY") {
				Vector3? widgetPosition = Generator.GetProgressWidgetPosition();
				if (widgetPosition.HasValue) {
					ConvertWorldToCanvasPoint(widgetPosition.Value, ref _screenPoint);
				} else {
					ConvertWorldToCanvasPoint(Generator.GetEmployeePosition(EmployeeIndex), ref _screenPoint);
				}
			} else {
				Vector3? widgetPosition = Generator.GetProgressWidgetPositionForEmployee(EmployeeIndex);
				if (widgetPosition.HasValue) {
					ConvertWorldToCanvasPoint(widgetPosition.Value, ref _screenPoint);
				} else {
					ConvertWorldToCanvasPoint(Generator.GetEmployeePosition(EmployeeIndex), ref _screenPoint);
				}
            }

			// The serialized offset is added in canvas units, after the conversion.
			_screenPoint += _offset;

			_rectTransform.anchoredPosition = _screenPoint;
		}

		private void ConvertWorldToCanvasPoint(Vector3 worldPoint, ref Vector2 canvasPoint) {
			// Camera.main is used when no RaycastCamera is assigned. On a 1080 by 1920 canvas,
			// viewport (0.5, 0.5) maps to (0, 0), the center, and viewport (0, 0) maps to (-540,
			// -960).
			Vector2 viewportPoint = (RaycastCamera ? RaycastCamera : Camera.main).WorldToViewportPoint(worldPoint);

			canvasPoint.x = viewportPoint.x * _canvasRect.sizeDelta.x - _uiOffset.x;
			canvasPoint.y = viewportPoint.y * _canvasRect.sizeDelta.y - _uiOffset.y;
		}

		public GameObject GetGameObject() {
			return this.gameObject;
		}

		#endregion
	}
}
