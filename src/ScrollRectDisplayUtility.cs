/*
 * Shows or hides GameObjects according to where a ScrollRect is scrolled vertically. Start first
 * hides every target flagged hideWhenNoScrollRequired, then listens to the ScrollRect's value
 * changes. On each change, UpdateConfigurations sets each target's active state, and any matching
 * hide rule hides it. Other targets keep their scene state until the first scroll.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectDisplayUtility : MonoBehaviour
{
  [SerializeField]
  private ScrollRectUtilityTarget[] _targets = null;
  [SerializeField]
  private ScrollRect _scrollRect = null;
  [SerializeField]
  [Range(0, 0.5f)]
  private float _edgeHeight;

  public void Start()
  {
    foreach (ScrollRectUtilityTarget target in _targets)
    {
      GameObject targetObject = target.target;
      if (targetObject != null)
      {
        if (target.hideWhenNoScrollRequired)
        {
          targetObject.SetActive(false);
        }
      }
    }

    _scrollRect.onValueChanged.AddListener(OnScrollValueChange);
  }

  private void OnScrollValueChange(Vector2 position)
  {
    UpdateConfigurations(position);
  }

  private void UpdateConfigurations(Vector2 position)
  {
    foreach (ScrollRectUtilityTarget target in _targets)
    {
      if (target.target != null)
      {
        bool hide = false;
        // The ScrollRect's normalized y runs from 0 at the bottom to 1 at the top, so with an edge
        // height of 0.1 this hides at y ≤ 0.1, and the next line hides at y ≥ 0.9.
        hide |= target.hideAtBottom && position.y <= _edgeHeight;
        hide |= target.hideAtTop && position.y >= 1f - _edgeHeight;
        // This compares the content height with the viewport height on every scroll event.
        hide |= target.hideWhenNoScrollRequired && _scrollRect.content.rect.height < _scrollRect.viewport.rect.height;

        bool shouldBeActive = false == hide;

        target.target.SetActive(shouldBeActive);
      }
    }
  }
}

[Serializable]
public class ScrollRectUtilityTarget
{
  [SerializeField]
  private GameObject _target = null;
  [SerializeField]
  private bool _hideAtTop = false;
  [SerializeField]
  private bool _hideAtBottom = false;
  [SerializeField]
  private bool _hideWhenNoScrollRequired = false;

  public GameObject target
  {
    get { return _target; }
  }

  public bool hideAtTop
  {
    get { return _hideAtTop; }
  }

  public bool hideAtBottom
  {
    get { return _hideAtBottom; }
  }

  public bool hideWhenNoScrollRequired
  {
    get { return _hideWhenNoScrollRequired; }
  }
}
