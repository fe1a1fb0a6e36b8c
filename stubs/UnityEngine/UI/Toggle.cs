// Stand-in for Unity's UnityEngine.UI.Toggle: isOn, raising onValueChanged when it changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		[SerializeField] bool m_IsOn;
		[SerializeField] ToggleEvent m_OnValueChanged = new ToggleEvent();

		public ToggleEvent onValueChanged
		{
			get => m_OnValueChanged ?? (m_OnValueChanged = new ToggleEvent());
			set => m_OnValueChanged = value;
		}

		public bool isOn
		{
			get => m_IsOn;
			set
			{
				if (m_IsOn == value) return;
				m_IsOn = value;
				onValueChanged.Invoke(value);
			}
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Any button toggles here, while Unity ignores all but a left click.
			if (IsActive() && IsInteractable()) isOn = !isOn;
		}
	}
}
