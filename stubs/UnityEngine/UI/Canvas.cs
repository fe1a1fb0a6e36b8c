// Stand-in for Unity's UnityEngine.Canvas and CanvasGroup (namespace UnityEngine, as in Unity): sorting and
// group alpha held as state; nothing is drawn.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public bool overrideSorting { get; set; }
		public Camera worldCamera { get; set; }

		// layouts are applied when they are rebuilt (LayoutRebuilder); there is nothing else to bring up to date
		public static void ForceUpdateCanvases() { }
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;

		public float alpha
		{
			get => m_Alpha;
			set => m_Alpha = Mathf.Clamp01(value);
		}
	}
}
