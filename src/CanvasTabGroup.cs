/*
 * Replaces the base tab group's show and hide behaviour: instead of activating or deactivating a
 * tab's display object, it enables or disables the first Canvas found under that display. After
 * each change it marks the group's own RectTransform for layout rebuild, but only when a
 * LayoutGroup sits on the same object.
 */
using SoltaVex.Core;
using UnityEngine;
using UnityEngine.UI;

public class CanvasTabGroup : TabGroup
{
    private RectTransform _rectTransform;
    private LayoutGroup _layoutGroup;

    /// <summary>
    /// Components are cached before base.Setup because base Setup already calls the deselect and
    /// select handlers, which read these fields.
    /// </summary>
    public override void Setup()
    {
        _layoutGroup = GetComponent<LayoutGroup>();
        _rectTransform = GetComponent<RectTransform>();

        base.Setup();
    }

    protected override void HandleTabDeselected(SingleTab tab)
    {
        tab.Blur();
        Canvas tabDisplayCanvas = tab.tabDisplay.GetComponentInChildren<Canvas>();
        if (tabDisplayCanvas != null)
        {
            tabDisplayCanvas.enabled = false;
        }

        if (_layoutGroup != null && _rectTransform != null)
        {
            LayoutRebuilder.MarkLayoutForRebuild(_rectTransform);
        }
    }

    protected override void HandleTabSelected(SingleTab tab)
    {
        Canvas tabDisplayCanvas = tab.tabDisplay.GetComponentInChildren<Canvas>();
        if (tabDisplayCanvas != null)
        {
            tabDisplayCanvas.enabled = true;
        }
        
        tab.Focus();

        if (_layoutGroup != null && _rectTransform != null)
        {
            LayoutRebuilder.MarkLayoutForRebuild(_rectTransform);   
        }
    }
}
