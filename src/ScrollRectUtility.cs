/*
 * Computes ScrollRect normalized positions that place a point at the viewport centre, and animates
 * towards them. ScrollToCenter is a coroutine the caller must start. ScrollToVirtualListItem
 * estimates an item's point from its index and hands back ScrollToCenter's enumerator.
 * GetNormalizedScrollPosition repeats the same target maths without animating.
 */
using System;
using System.Collections;
using SoltaVex.Core;
using UnityEngine;
using UnityEngine.UI;

public static class ScrollRectUtility
{

    public static IEnumerator ScrollToCenter(ScrollRect scrollRect, AnimationCurve scrollCurve, Vector2 objectWorldPosition, Action onScrollComplete = null)
    {
        var contentRect = scrollRect.content.rect;
        // Moves the world point into content-local space and offsets it by the rect's lower-left
        // corner, so it is measured from that corner.
        var objectContentPosition = (Vector2)scrollRect.content.InverseTransformPoint(objectWorldPosition) - contentRect.position;
        // The size of this rect is how far the content can scroll: content size minus viewport
        // size on each axis.
        var scrollRangeRect = new Rect(contentRect.position, new Vector2(contentRect.width - scrollRect.viewport.rect.width, contentRect.height - scrollRect.viewport.rect.height));
        
        // Subtracting half the viewport centres the point, and clamping keeps points near an edge
        // inside 0 to 1. Example: content 1000 high, viewport 200 and point at 500 give (500 -
        // 100) / 800 = 0.5.
        float targetXNormalized = Mathf.Clamp01((objectContentPosition.x - scrollRect.viewport.rect.width / 2) / scrollRangeRect.width);
        float targetYNormalized = Mathf.Clamp01((objectContentPosition.y - scrollRect.viewport.rect.height / 2) / scrollRangeRect.height);
        var targetNormalized = new Vector2(targetXNormalized, targetYNormalized);

        var currentNormalized = scrollRect.normalizedPosition;
        var dV = targetNormalized - currentNormalized;
        // The animation lasts this many seconds, so a move of 0.5 takes half a second; a zero
        // distance makes the step infinite, and clamping ends the loop after one frame.
        var distanceModifier = dV.magnitude;
        
        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / distanceModifier;
            t = Mathf.Clamp01(t);
            // LerpUnclamped lets a curve that goes outside 0 to 1 overshoot the target.
            scrollRect.normalizedPosition = Vector2.LerpUnclamped(currentNormalized, targetNormalized, scrollCurve.Evaluate(t));
            yield return new WaitForEndOfFrame();
        }
        onScrollComplete?.Invoke();
    }

    /// <summary>
    /// Assumes equal-height items spread linearly over the content's world rect; this method has no
    /// yield, so the position is computed at call time, and no completion callback is passed on.
    /// </summary>
    public static IEnumerator ScrollToVirtualListItem(ScrollRect scrollRect, AnimationCurve scrollCurve, int index, int totalItems)
    {
        // Get world rect of the scroll area
        Rect scrollAreaRect = (scrollRect.content.transform as RectTransform).GetWorldRect();

        // Get relative y position of item
        float yRelative = ((float)index / totalItems) * scrollAreaRect.height + scrollAreaRect.yMin;

        // Get absolute position on screen
        Vector2 objectAbsolutePosition = new Vector2(scrollAreaRect.xMin, yRelative);

        // Run scroll to center command
        return ScrollToCenter(scrollRect, scrollCurve, objectAbsolutePosition);
    }
    
    /// <summary>
    /// Uses the same maths as ScrollToCenter on the object's transform position; the result can be
    /// assigned to normalizedPosition to jump without animating.
    /// </summary>
    public static Vector2 GetNormalizedScrollPosition(ScrollRect screenScroller, GameObject gameObject)
    {
        var objectWorldPosition = (Vector2)gameObject.transform.position;
        var contentRect = screenScroller.content.rect;
        var objectContentPosition = (Vector2)screenScroller.content.InverseTransformPoint(objectWorldPosition) - contentRect.position;
        var scrollRangeRect = new Rect(contentRect.position, new Vector2(contentRect.width - screenScroller.viewport.rect.width, contentRect.height - screenScroller.viewport.rect.height));
        
        float targetXNormalized = Mathf.Clamp01((objectContentPosition.x - screenScroller.viewport.rect.width / 2) / scrollRangeRect.width);
        float targetYNormalized = Mathf.Clamp01((objectContentPosition.y - screenScroller.viewport.rect.height / 2) / scrollRangeRect.height);
        var targetNormalized = new Vector2(targetXNormalized, targetYNormalized);
        
        return targetNormalized;
    }
}
