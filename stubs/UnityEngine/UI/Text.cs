// Stand-in for Unity's UnityEngine.UI.Text (legacy text): holds its string.
namespace UnityEngine.UI
{
	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = "";

		public virtual string text
		{
			get => m_Text;
			set => m_Text = value ?? "";
		}

		public int fontSize { get; set; } = 14;
	}
}
