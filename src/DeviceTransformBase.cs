/*
 * Base for components that, once a subclass decides a condition holds, overwrite this object's
 * transform values, switch listed objects and components on or off, and invoke events. Each
 * Toggleable setting takes effect only when its enabled flag is set, and its Evaluate receives the
 * current value and returns the value to write. ApplyAllTransforms runs the steps in a fixed
 * order, so events fire after every transform change and toggle. The subclasses shown call it from
 * Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public abstract class DeviceTransformBase : MonoBehaviour
{
    [Header("Universal")]
    [SerializeField]
    [ToggleableSetting]
    protected ToggleableVector3 _scale = new ToggleableVector3();

    [SerializeField]
    [ToggleableSetting]
    protected ToggleableQuaternion _rotation = new ToggleableQuaternion();

    [Header("Transform")]
    [SerializeField]
    [ToggleableSetting]
    protected ToggleableVector3 _position = new ToggleableVector3();

    [Header("Rect Transform")]
    [SerializeField]
    [ToggleableSetting]
    protected ToggleableVector2 _anchoredPosition = new ToggleableVector2();

    [SerializeField]
    [ToggleableSetting]
    protected ToggleableFloat _width = new ToggleableFloat();

    [SerializeField]
    [ToggleableSetting]
    protected ToggleableFloat _height = new ToggleableFloat();

    [SerializeField]
    [ToggleableSetting]
    protected ToggleableFloat _left = new ToggleableFloat();

    [SerializeField]
    [ToggleableSetting]
    protected ToggleableFloat _right = new ToggleableFloat();

    [SerializeField]
    [ToggleableSetting]
    protected ToggleableFloat _top = new ToggleableFloat();

    [SerializeField]
    [ToggleableSetting]
    protected ToggleableFloat _bottom = new ToggleableFloat();

    [Header("Toggle Objects")]
    [SerializeField]
    protected List<GameObject> _activateGameObjects = new List<GameObject>();

    [SerializeField]
    protected List<GameObject> _deactivateGameObjects = new List<GameObject>();

    [SerializeField]
    protected List<MonoBehaviour> _enableComponents = new List<MonoBehaviour>();

    [SerializeField]
    protected List<MonoBehaviour> _disableComponents = new List<MonoBehaviour>();

    [Header("Execute Methods")]
    [SerializeField]
    protected List<UnityEvent> _methods = new List<UnityEvent>();

    /// <summary>
    /// Order matters: events run last, so listeners see the final transform and activation state.
    /// </summary>
    protected virtual void ApplyAllTransforms()
    {
        ApplyUniversalTransforms();
        ApplyTransforms();
        ApplyRectTransforms();
        ToggleObjects();
        FireEvents();
    }

    protected virtual void ApplyUniversalTransforms()
    {
        if(_scale.enabled)
        {
            transform.localScale = _scale.Evaluate(transform.localScale);
        }

        if(_rotation.enabled)
        {
            transform.localRotation = _rotation.Evaluate(transform.localRotation);
        }
    }

    protected virtual void ApplyTransforms()
    {
        if(_position.enabled)
        {
            transform.localPosition = _position.Evaluate(transform.localPosition);
        }
    }

    /// <summary>
    /// On an object without a RectTransform this step does nothing, and the rect settings are
    /// silently ignored.
    /// </summary>
    protected virtual void ApplyRectTransforms()
    {
        var rectTransform = GetComponent<RectTransform>();

        if(rectTransform == null)
        {
            return;
        }

        if(_anchoredPosition.enabled)
        {
            rectTransform.anchoredPosition = _anchoredPosition.Evaluate(rectTransform.anchoredPosition);
        }

        if(_width.enabled)
        {
            // The other axis keeps its current sizeDelta value.
            rectTransform.sizeDelta = new Vector2(_width.Evaluate(rectTransform.sizeDelta.x), rectTransform.sizeDelta.y);
        }

        if(_height.enabled)
        {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, _height.Evaluate(rectTransform.sizeDelta.y));
        }

        // Writing offsetMin or offsetMax also changes sizeDelta and anchoredPosition, so these
        // edge settings run after width and height and can override them. Left and bottom write
        // offsetMin, while right and top write offsetMax.
        if(_left.enabled)
        {
            rectTransform.offsetMin = new Vector2(_left.Evaluate(rectTransform.offsetMin.x), rectTransform.offsetMin.y);
        }

        if(_right.enabled)
        {
            rectTransform.offsetMax = new Vector2(_right.Evaluate(rectTransform.offsetMax.x, true), rectTransform.offsetMax.y);
        }

        if(_top.enabled)
        {
            rectTransform.offsetMax = new Vector2(rectTransform.offsetMax.x, _top.Evaluate(rectTransform.offsetMax.y, true));
        }

        if(_bottom.enabled)
        {
            rectTransform.offsetMin = new Vector2(rectTransform.offsetMin.x, _bottom.Evaluate(rectTransform.offsetMin.y));
        }
    }

    /// <summary>
    /// Activations run before deactivations, so an object listed in both ends up inactive; the same
    /// applies to a component listed in both. A null entry throws.
    /// </summary>
    protected virtual void ToggleObjects()
    {
        foreach(var obj in _activateGameObjects)
        {
            obj.SetActive(true);
        }

        foreach(var obj in _deactivateGameObjects)
        {
            obj.SetActive(false);
        }

        foreach(var comp in _enableComponents)
        {
            comp.enabled = true;
        }

        foreach(var comp in _disableComponents)
        {
            comp.enabled = false;
        }
    }

    /// <summary>
    /// Events are invoked in list order, one after another.
    /// </summary>
    protected virtual void FireEvents()
    {
        foreach(var method in _methods)
        {
            method.Invoke();
        }
    }
}
