/*
 * Sizes this object's LayoutElement, and any extra listed ones, to the largest sizeDelta among its
 * RectTransform children. It recomputes on Start and whenever the children change, and
 * ExecuteInEditMode makes it run in the editor too. Each flag chooses whether the min, preferred
 * or flexible width or height receives the measured width or height.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

[RequireComponent(typeof(LayoutElement)), ExecuteInEditMode]
public class ResizeToChildren : MonoBehaviour
{
	[SerializeField] List<LayoutElement> _alsoResizeElements;
	[SerializeField] bool _setMinWidth;
	[SerializeField] bool _setMinHeight;
	[SerializeField] bool _setPreferredWidth;
	[SerializeField] bool _setPreferredHeight;
	[SerializeField] bool _setFlexibleWidth;
	[SerializeField] bool _setFlexibleHeight;

	private LayoutElement _element;
	private Vector2 _childDimensions = Vector2.zero;

	private void Start()
	{
		_element = GetComponent<LayoutElement>();

		ResizeAll();
	}

	private void OnTransformChildrenChanged()
	{
		ResizeAll();
	}

	private void ResizeAll()
	{
		AnalyzeChildren();
		Resize(_element);
		if(_alsoResizeElements != null && _alsoResizeElements.Count > 0)
		{
			_alsoResizeElements.ForEach(Resize);
		}
	}

	private void AnalyzeChildren()
	{
		bool foundAnyRectTransforms = false;
		// Seeding with float.MinValue lets Vector2.Max take each axis from any child on its own.
		// For example, children of 100x20 and 40x60 give 100x60.
		_childDimensions = new Vector2(float.MinValue, float.MinValue);
		foreach(Transform child in transform)
		{
			if(child is RectTransform)
			{
				foundAnyRectTransforms = true;
				_childDimensions = Vector2.Max(_childDimensions, (child as RectTransform).sizeDelta);
			}
		}
		// With no RectTransform children the MinValue seed would remain, so the dimensions fall
		// back to zero.
		if(!foundAnyRectTransforms)
		{
			_childDimensions = Vector2.zero;
		}
	}

	private void Resize(LayoutElement element)
	{
		if(element == null)
		{
			return;
		}

		if(_setMinWidth)
		{
			element.minWidth = _childDimensions.x;
		}
		if(_setMinHeight)
		{
			element.minHeight = _childDimensions.y;
		}
		if(_setPreferredWidth)
		{
			element.preferredWidth = _childDimensions.x;
		}
		if(_setPreferredHeight)
		{
			element.preferredHeight = _childDimensions.y;
		}
		if(_setFlexibleWidth)
		{
			element.flexibleWidth = _childDimensions.x;
		}
		if(_setFlexibleHeight)
		{
			element.flexibleHeight = _childDimensions.y;
		}
	}
}
