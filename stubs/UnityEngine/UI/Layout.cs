// Stand-in for Unity's UnityEngine.UI layout components: LayoutElement (sizes a layout reads), LayoutGroup
// (padding), GridLayoutGroup (places its children in cells), CanvasScaler, AspectRatioFitter, and
// LayoutRebuilder, which runs the layout groups under a rect.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		[SerializeField] bool m_IgnoreLayout;
		[SerializeField] float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1, m_FlexibleWidth = -1, m_FlexibleHeight = -1;

		public bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
		public float minWidth { get => m_MinWidth; set => m_MinWidth = value; }
		public float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
		public float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
		public float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
		public float flexibleWidth { get => m_FlexibleWidth; set => m_FlexibleWidth = value; }
		public float flexibleHeight { get => m_FlexibleHeight; set => m_FlexibleHeight = value; }
	}

	public class LayoutGroup : UIBehaviour
	{
		[SerializeField] protected RectOffset m_Padding = new RectOffset();

		public RectOffset padding { get => m_Padding; set => m_Padding = value; }

		protected RectTransform rectTransform => transform as RectTransform;

		// the children a layout places: active, with no LayoutElement that ignores layout
		protected List<RectTransform> rectChildren
		{
			get
			{
				var list = new List<RectTransform>();
				foreach (Transform t in transform)
				{
					var rt = t as RectTransform;
					if (rt == null || !t.gameObject.activeInHierarchy) continue;
					var le = t.GetComponent<LayoutElement>();
					if (le != null && le.ignoreLayout) continue;
					list.Add(rt);
				}
				return list;
			}
		}

		public virtual void SetLayout() { }
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

		[SerializeField] Vector2 m_CellSize = new Vector2(100, 100);
		[SerializeField] Vector2 m_Spacing;
		[SerializeField] Constraint m_Constraint;
		[SerializeField] int m_ConstraintCount = 2;

		public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
		public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
		public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
		public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Mathf.Max(1, value); }

		// fills rows from the upper left: each child gets the cell size and its cell's position
		public override void SetLayout()
		{
			List<RectTransform> children = rectChildren;
			float width = rectTransform != null ? rectTransform.rect.width : 0f;
			int columns = m_Constraint == Constraint.FixedColumnCount ? m_ConstraintCount
				: m_Constraint == Constraint.FixedRowCount ? Mathf.CeilToInt(children.Count / (float)m_ConstraintCount)
				: Mathf.FloorToInt((width - m_Padding.horizontal + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x));
			columns = Mathf.Max(1, columns);
			for (int i = 0; i < children.Count; i++)
			{
				RectTransform c = children[i];
				c.anchorMin = c.anchorMax = new Vector2(0f, 1f);
				c.sizeDelta = m_CellSize;
				c.anchoredPosition = new Vector2(
					m_Padding.left + (i % columns) * (m_CellSize.x + m_Spacing.x) + m_CellSize.x * c.pivot.x,
					-(m_Padding.top + (i / columns) * (m_CellSize.y + m_Spacing.y) + m_CellSize.y * (1f - c.pivot.y)));
			}
		}
	}

	public class CanvasScaler : UIBehaviour
	{
		[SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);

		public Vector2 referenceResolution { get => m_ReferenceResolution; set => m_ReferenceResolution = value; }
	}

	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }
	}

	public static class LayoutRebuilder
	{
		// runs the layout groups of the rect and everything under it, children first
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
		{
			if (layoutRoot == null) return;
			foreach (Transform child in layoutRoot)
				if (child is RectTransform rt) ForceRebuildLayoutImmediate(rt);
			foreach (LayoutGroup g in layoutRoot.GetComponents<LayoutGroup>())
				if (g.isActiveAndEnabled) g.SetLayout();
		}

		// Unity rebuilds a marked layout before the frame is drawn; here that is at once
		public static void MarkLayoutForRebuild(RectTransform rect) => ForceRebuildLayoutImmediate(rect);
	}
}
