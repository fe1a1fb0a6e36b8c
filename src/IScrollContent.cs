using UnityEngine;

/// <summary>
/// Content a CustomScroller scrolls: the rect it spans in its own space, and a hook to show only
/// what lies inside the visible rect.
/// </summary>
public interface IScrollContent
{
    Transform transform { get; }
    Rect scrollableRect { get; }
    void UpdateVisibility(Rect visibleRect);
}
