/*
 * Bar whose height can be tweened, with an optional end piece. Initialize caches the body rect,
 * its original size and the end's height, and it must run before Expand or Shrink. Both keep the
 * original width, tween the height to the given size, and move the end piece, returning the
 * sequence to the caller.
 */
using Zaltanix.IdleMarket.UI.Utils;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Zaltanix.IdleMarket.UI.Widgets
{
    public class Strip : MonoBehaviour
	{
		#region PROPERTIES

		[Header("References")]
		[SerializeField] protected Image _body;
		[SerializeField] protected Image _end;
		protected RectTransform _endRect;

		protected RectTransform _bodyRect;

		protected float _originalWidth;
		protected float _originalHeight;
		protected float _endHeight;

		protected Color _color;

		public Color color
		{
			get { return _color; }
			set
			{
				_color = value;
				_body.color = value;
				if (HasEnd)
				{
					_end.color = value;
				}
			}
		}

		/// <summary>
		/// The end piece is optional; when it is unset, all end handling is skipped.
		/// </summary>
		protected bool HasEnd => _end != null;

		#endregion
		#region PUBLIC_METHODS

		public void Initialize()
		{
			_bodyRect = GetComponent<RectTransform>();
			_originalWidth = _bodyRect.sizeDelta.x;
			_originalHeight = _bodyRect.sizeDelta.y;

			if (HasEnd)
			{
				_endRect = _end.GetComponent<RectTransform>();
				_endHeight = _endRect.rect.height;
			}
		}

		public virtual Sequence Expand(float size, float duration = 0.2f)
		{
			Sequence sequence = DOTween.Sequence();
			Vector2 newSize = new Vector2(_originalWidth, size);

			// Expand uses OutBack, so the height overshoots slightly before settling; Shrink uses
			// the default ease.
			sequence.Append(_bodyRect.DOSizeDelta(newSize, duration).SetEase(Ease.OutBack));
			
			if (HasEnd)
				sequence.Join(_endRect.DOAnchorPos(new Vector2(0, -_endHeight), duration));

			return sequence;
		}

		public virtual Sequence Shrink(float size, float duration = 0.2f)
		{
			Sequence sequence = DOTween.Sequence();
			Vector2 newSize = new Vector2(_originalWidth, size);

			sequence.Append(_bodyRect.DOSizeDelta(newSize, duration));

			if (HasEnd)
				sequence.Join(_endRect.DOAnchorPos(new Vector2(0, 0), duration));

			return sequence;
		}

		#endregion
	}
}
