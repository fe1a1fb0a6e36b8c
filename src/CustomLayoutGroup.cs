/*
 * Lays out the active children of this RectTransform in a single direction, using the sizes from
 * each child's LayoutElement, with optional scaling, wrapping and centering. UpdateContents runs
 * on its own whenever the children change or this rect is resized, and ExecuteInEditMode makes
 * those callbacks fire in the editor as well. Each placed child gets its anchoredPosition and
 * localScale overwritten from a running cursor, which advances by the child's scaled size plus
 * _spacing. The largest distance the cursor reaches on each axis is then used to center the
 * content. While lockTransforms is true, every update is skipped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class CustomLayoutGroup : MonoBehaviour
{
    public enum ContentLayout
    {
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop
    }

    public enum ContentScaling
    {
        NoScaling,
        Manual,
        FillHeight,
        FillWidth
    }

    public enum ContentWrapping
    {
        None,
        Wrap
    }

    public enum ContentCentering
    {
        None,
        Center,
        Justify
    }

    [SerializeField]
    private ContentLayout _contentLayout;

    [SerializeField]
    private ContentCentering _contentCentering;

    [SerializeField]
    private ContentWrapping _contentWrapping;

    [SerializeField]
    private ContentScaling _contentScaling;

    [SerializeField]
    private Vector2 _manualScale = Vector2.one;

    [SerializeField]
    private float _spacing;

    [SerializeField]
    private bool _maintainChildAspectRatio = true;

    /// <summary>
    /// Looked up on the first UpdateContents call and reused afterwards; its rect drives the Fill
    /// scaling modes, wrapping and centering.
    /// </summary>
    private RectTransform _rectTransform;

    /// <summary>
    /// While true, UpdateContents returns immediately and children keep their current positions and
    /// scales; clearing the flag does not trigger a relayout by itself.
    /// </summary>
    public bool lockTransforms { get; set; }

    private void OnTransformChildrenChanged()
    {
        UpdateContents();
    }

    private void OnRectTransformDimensionsChange()
    {
        UpdateContents();
    }

    /// <summary>
    /// Mirrors the skip rules of the placement loop in UpdateContents, so centering moves exactly
    /// the children that loop positioned; the two checks must stay in step.
    /// </summary>
    private static bool IsPlaced(RectTransform child)
    {
        var layoutElement = child.GetComponent<LayoutElement>();
        return child.gameObject.activeInHierarchy && layoutElement != null && !layoutElement.ignoreLayout;
    }

    public void UpdateContents()
    {
        if(lockTransforms)
        {
            return;
        }

        if(_rectTransform == null)
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        // startPosition is the cursor where the next child is placed; endPosition is the cursor
        // just past a child, before spacing is added.
        var startPosition = Vector2.zero;
        var endPosition = Vector2.zero;

        // Track the farthest absolute cursor distance on each axis, excluding trailing spacing;
        // e.g. LeftToRight with two 100-wide children and spacing 10 gives end positions 100 and
        // 210, so maxX is 210.
        var maxX = 0.0f;
        var maxY = 0.0f;

        foreach(RectTransform child in transform)
        {
            if(!child.gameObject.activeInHierarchy)
            {
                continue;
            }

            var layoutElement = child.GetComponent<LayoutElement>();

            if(layoutElement == null || layoutElement.ignoreLayout)
            {
                continue;
            }

            // Width and height are each the larger of the LayoutElement's minimum and preferred
            // values.
            var size = Mathf.Max(layoutElement.minWidth, layoutElement.preferredWidth);
            var height = Mathf.Max(layoutElement.minHeight, layoutElement.preferredHeight);

            var modifiedScale = Vector2.one;

            // FillHeight sets the scale so the scaled height equals this rect's height; e.g. rect
            // height 200 and child height 50 give a y scale of 4, and x also becomes 4 when the
            // aspect ratio is kept, otherwise 1. FillWidth does the same with widths.
            switch(_contentScaling)
            {
                case ContentScaling.NoScaling:
                {
                    break;
                }
                case ContentScaling.Manual:
                {
                    modifiedScale = _manualScale;
                    break;
                }
                case ContentScaling.FillHeight:
                {
                    modifiedScale.y = _rectTransform.rect.height / height;
                    modifiedScale.x = _maintainChildAspectRatio ? modifiedScale.y : 1.0f;
                    break;
                }
                case ContentScaling.FillWidth:
                {
                    modifiedScale.x = _rectTransform.rect.width / size;
                    modifiedScale.y = _maintainChildAspectRatio ? modifiedScale.x : 1.0f;
                    break;
                }
                default:
                {
                    throw new NotImplementedException();
                }
            }

            // Wrapping is implemented only for LeftToRight; any other layout with Wrap selected
            // throws NotImplementedException for the first placed child.
            if(_contentWrapping == ContentWrapping.Wrap)
            {
                switch(_contentLayout)
                {
                    case ContentLayout.LeftToRight:
                    {
                        // Starts a new row when this child, not first in its row, would reach or
                        // pass the right edge. The row drops by this child's own scaled height plus spacing.
                        if(startPosition.x > 0 && startPosition.x + (size * modifiedScale.x) >= _rectTransform.rect.width)
                        {
                            startPosition.x = 0;
                            startPosition.y -= height * modifiedScale.y;
                            startPosition.y -= _spacing;
                        }

                        break;
                    }
                    default:
                    {
                        throw new NotImplementedException();
                    }
                };
            }

            // The child is positioned at the cursor before the cursor advances, so its
            // anchoredPosition marks where it begins along the layout direction.
            child.anchoredPosition = startPosition;
            child.localScale = new Vector3(modifiedScale.x, modifiedScale.y, 1);

            // RightToLeft and TopToBottom move the cursor negatively, which makes later children
            // sit at negative coordinates; the extents below use absolute values so they stay
            // positive.
            switch(_contentLayout)
            {
                case ContentLayout.LeftToRight:
                {
                    startPosition.x += size * modifiedScale.x;

                    break;
                }
                case ContentLayout.RightToLeft:
                {
                    startPosition.x -= size * modifiedScale.x;

                    break;
                }
                case ContentLayout.BottomToTop:
                {
                    startPosition.y += height * modifiedScale.y;

                    break;
                }
                case ContentLayout.TopToBottom:
                {
                    startPosition.y -= height * modifiedScale.y;

                    break;
                }
                default:
                {
                    throw new NotImplementedException();
                }
            }

            // Captured before spacing is added, so the extents measure only the children
            // themselves and leave out the gap after the last one.
            endPosition = startPosition;

            maxX = Mathf.Max(maxX, Mathf.Abs(endPosition.x));
            maxY = Mathf.Max(maxY, Mathf.Abs(endPosition.y));

            switch(_contentLayout)
            {
                case ContentLayout.LeftToRight:
                {
                    startPosition.x += _spacing;

                    break;
                }
                case ContentLayout.RightToLeft:
                {
                    startPosition.x -= _spacing;

                    break;
                }
                case ContentLayout.BottomToTop:
                {
                    startPosition.y += _spacing;

                    break;
                }
                case ContentLayout.TopToBottom:
                {
                    startPosition.y -= _spacing;

                    break;
                }
                default:
                {
                    throw new NotImplementedException();
                }
            }
        }

        // Center is implemented only for LeftToRight and TopToBottom, and Justify reaches the
        // throwing default. Because every pass first resets positions from the cursor, offsets do
        // not build up over repeated calls.
        var delta = 0.0f;

        switch(_contentCentering)
        {
            case ContentCentering.None:
            {
                break;
            }
            case ContentCentering.Center:
            {
                switch(_contentLayout)
                {
                    case ContentLayout.LeftToRight:
                    {
                        // Free width is split evenly on both sides; e.g. rect width 500 and maxX
                        // 210 give delta 290, so each placed child moves right by 145. When the
                        // content is at least as wide as the rect, delta is zero or less and
                        // nothing moves.
                        delta = _rectTransform.rect.width - maxX;

                        if(delta > 0)
                        {
                            var offset = new Vector2(delta / 2.0f, 0.0f);

                            // This shifts every child the placement loop placed.
                            foreach(RectTransform child in transform)
                            {
                                if(IsPlaced(child))
                                {
                                    child.anchoredPosition += offset;
                                }
                            }
                        }
                        break;
                    }
                    case ContentLayout.TopToBottom:
                    {
                        // Same idea vertically, but the offset is negative because TopToBottom
                        // grows downward.
                        delta = _rectTransform.rect.height - maxY;

                        if(delta > 0)
                        {
                            var offset = new Vector2(0.0f, -delta / 2.0f);

                            foreach(RectTransform child in transform)
                            {
                                if(IsPlaced(child))
                                {
                                    child.anchoredPosition += offset;
                                }
                            }
                        }
                        break;
                    }
                    default:
                    {
                        throw new NotImplementedException();
                    }
                }

                break;
            }
            default:
            {
                throw new NotImplementedException();
            }
        }
    }
}
