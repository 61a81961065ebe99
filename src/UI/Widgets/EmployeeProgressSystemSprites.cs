/*
 * Shows one pooled progress widget per pair of generator view and employee index, and returns each
 * widget to its GameObjectPool when it is hidden. Show takes a widget from the pool, binds it to
 * the pair, records it as active and fades it in. UpdateProgress and Hide find a widget by
 * scanning the active list. Hide fades the widget out before unloading it to the pool, while
 * HideAll collapses and unloads every active widget at once.
 */
using System.Collections.Generic;
using Zaltanix.IdleMarket.Generators;
using Zaltanix.IdleMarket.Pool;
using DG.Tweening;
using UnityEngine;

namespace Zaltanix.IdleMarket.UI.Widgets {
	public class EmployeeProgressSystemSprites : MonoBehaviour, IEmployeesProgressSystem {
		[SerializeField]
		private GameObjectPool _pool = null;

		private List<IEmployeeProgressWidget> _activeWidgets = new List<IEmployeeProgressWidget>();

		/// <summary>
		/// The match uses reference equality on the generator and returns the first match, or null
		/// when there is none.
		/// </summary>
		private IEmployeeProgressWidget Find(GeneratorView generator, int employeeIndex) {
			foreach (IEmployeeProgressWidget widget in _activeWidgets) {
				if (widget.Generator == generator && widget.EmployeeIndex == employeeIndex) {
					return widget;
				}
			}

			return null;
		}

		public void Hide(GeneratorView generator, int employeeIndex) {
			IEmployeeProgressWidget widget = Find(generator, employeeIndex);
			if (widget != null) {
				// Removing the widget before the fade starts means later Hide or UpdateProgress
				// calls for this pair no longer find it.
				_activeWidgets.Remove(widget);

				Sequence sequence = DOTween.Sequence().SetId("Gameplay");
				sequence.Append(widget.Hide(0.2f));
				sequence.OnComplete(() => {
					// The widget goes back to the pool only after its 0.2 second fade completes.
					_pool.unloadObject(widget.GetGameObject());
				});
			}
		}

		private void HideImmediate(IEmployeeProgressWidget widget) {
			// A zero duration makes Hide set the scale to zero at once instead of tweening it.
			widget.Hide(0f);
			_pool.unloadObject(widget.GetGameObject());
		}

		#region IEmployeeProgressSystem

		public void Initialize() {
			_activeWidgets = new List<IEmployeeProgressWidget>();
		}

		public IEmployeeProgressWidget Show(GeneratorView generator, int employeeIndex) {
			// Show does not check for an existing widget for this pair, so repeated calls add more
			// than one.
			IEmployeeProgressWidget widget = _pool.getObject("ProgressWidgetSprite").GetComponent<IEmployeeProgressWidget>();
			widget.AssociateWith(generator, employeeIndex);
			_activeWidgets.Add(widget);
			widget.Show(0.2f);
			return widget;
		}

		public void UpdateProgress(GeneratorView generator, int employeeIndex, float progress) {
			IEmployeeProgressWidget widget = Find(generator, employeeIndex);
			if (widget != null) {
				widget.SetProgress(progress);
			}
		}

		public void HideAll() {
			foreach (IEmployeeProgressWidget widget in _activeWidgets) {
				HideImmediate(widget);
			}

			// The list is cleared after the loop, because removing items inside the foreach would
			// throw.
			_activeWidgets.Clear();
		}

		#endregion
	}
}
