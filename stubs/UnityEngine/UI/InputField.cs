// Stand-in for Unity's UnityEngine.UI.InputField: holds its text, raising onValueChanged (the event a prefab wires)
// when it changes.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[SerializeField] string m_Text = "";
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();

		public string text
		{
			get => m_Text;
			set
			{
				value = value ?? "";
				if (m_Text == value) return;
				m_Text = value;
				(m_OnValueChanged ?? (m_OnValueChanged = new OnChangeEvent())).Invoke(value);
			}
		}
	}
}
