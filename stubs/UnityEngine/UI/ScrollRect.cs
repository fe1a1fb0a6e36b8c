// Stand-in for Unity's UnityEngine.UI.ScrollRect: the content and viewport rects and the scroll position
// (normalized, 0..1 per axis); a changed position raises onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }

		[Serializable]
		public class ScrollRectEvent : UnityEvent<Vector2> { }

		[SerializeField] RectTransform m_Content;
		[SerializeField] RectTransform m_Viewport;
		[SerializeField] MovementType m_MovementType = MovementType.Elastic;
		[SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();
		Vector2 _normalizedPosition;

		public RectTransform content { get => m_Content; set => m_Content = value; }
		public RectTransform viewport { get => m_Viewport != null ? m_Viewport : transform as RectTransform; set => m_Viewport = value; }
		public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
		public ScrollRectEvent onValueChanged { get => m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); set => m_OnValueChanged = value; }

		public Vector2 normalizedPosition
		{
			get => _normalizedPosition;
			// Only stores the value; unlike Unity, the content is never moved to match it.
			set
			{
				if (m_MovementType == MovementType.Clamped) value = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
				if (_normalizedPosition.x == value.x && _normalizedPosition.y == value.y) return;
				_normalizedPosition = value;
				onValueChanged.Invoke(value);
			}
		}

		public float verticalNormalizedPosition
		{
			get => _normalizedPosition.y;
			set => normalizedPosition = new Vector2(_normalizedPosition.x, value);
		}
	}
}
