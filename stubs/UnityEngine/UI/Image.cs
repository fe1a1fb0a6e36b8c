// Stand-in for Unity's UnityEngine.UI.Image: holds its sprite, fill amount and settings; SetNativeSize sizes the
// RectTransform to the sprite.
namespace UnityEngine.UI
{
	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite
		{
			get => m_Sprite;
			set => m_Sprite = value;
		}

		public Type type { get; set; }

		public bool preserveAspect { get; set; }

		public float fillAmount
		{
			get => m_FillAmount;
			set => m_FillAmount = Mathf.Clamp01(value);
		}

		public override void SetNativeSize()
		{
			RectTransform rt = rectTransform;
			if (m_Sprite != null && rt != null) rt.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
		}
	}
}
