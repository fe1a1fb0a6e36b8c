// Stand-in for Unity's UnityEngine.UI.Slider: a value kept within [minValue, maxValue].
namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		[SerializeField] float m_MinValue;
		[SerializeField] float m_MaxValue = 1f;
		[SerializeField] bool m_WholeNumbers;
		[SerializeField] float m_Value;

		public float value
		{
			get => m_Value;
			set
			{
				float v = Mathf.Clamp(value, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
				m_Value = m_WholeNumbers ? Mathf.Round(v) : v;
			}
		}
	}
}
