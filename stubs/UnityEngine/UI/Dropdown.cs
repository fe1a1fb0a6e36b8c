// Stand-in for Unity's UnityEngine.UI.Dropdown: a list of options and the selected index, raising
// onValueChanged when the index changes.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public OptionData() { }
			public OptionData(string text) { this.text = text; }

			public string text;
			public Sprite image;
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> { }

		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] int m_Value;
		[SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

		public List<OptionData> options { get => m_Options ?? (m_Options = new List<OptionData>()); set { m_Options = value; Set(m_Value, false); } }
		public DropdownEvent onValueChanged { get => m_OnValueChanged ?? (m_OnValueChanged = new DropdownEvent()); set => m_OnValueChanged = value; }

		public int value
		{
			get => m_Value;
			set => Set(value, true);
		}

		public void AddOptions(List<OptionData> newOptions) => options.AddRange(newOptions);

		void Set(int input, bool notify)
		{
			// With no options Unity keeps the value, but here it becomes 0, and no caption is
			// refreshed.
			int v = Mathf.Clamp(input, 0, Math.Max(0, options.Count - 1));
			if (m_Value == v) return;
			m_Value = v;
			if (notify) onValueChanged.Invoke(v);
		}
	}
}
