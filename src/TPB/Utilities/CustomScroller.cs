using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using SoltaVex.Core;

namespace TPB.Utilities
{
  /// Heavily modeled after Unity's ScrollRect, with lots of custom functionality
  /// Driven by IScrollContent components that can be attached to scroll-able GameObjects
  public class CustomScroller : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
  {
    public enum RelativePosition { Inside, LargerThanScrollArea, Top, Bottom, Left, Right }

    private enum ScrollAxis { X, Y }
    private enum SmallContentHandling { SlideAcrossScrollArea, CenterInScrollArea, ClampToMaxOfScrollArea, ClampToMinOfScrollArea }

    [Header("Basic Settings")]
    [SerializeField] private float _scrollMultiplier = 1f;
    [SerializeField] private Component _contentContainer;
    [SerializeField] private ScrollAxis _scrollAxis;
    [SerializeField] private SmallContentHandling _whenContentFitsWithinScrollArea;
    /// <summary>
    /// When set, alignment and visibility checks use the whole area rect instead of _limits; the
    /// two differ only for small content that is centered or clamped.
    /// </summary>
    [SerializeField] private bool _autoScrollUsesFullScrollArea;

    [Header("Auto-Scroll Settings")]
    [SerializeField] private float _autoScrollDuration = 1f;
    [SerializeField] private AnimationCurve _autoScrollEasing = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [Header("Post-Drag Inertia")]
    [SerializeField] private float _inertiaStrength = 10f;
    [SerializeField] private float _inertiaBeginThreshold = 0.25f;
    [SerializeField] private float _inertiaEndThreshold = 0.05f;
    [SerializeField, Range(0f, 1f)] private float _inertiaFalloff = 0.95f;
    [SerializeField, Range(1, 60)] private int _inertiaAverageOverFrames = 3;
    /// <summary>
    /// Uses unscaled time for motion and still accepts drags when the time scale is zero.
    /// </summary>
    [SerializeField] private bool _enabledWhenTimeIsPaused = true;

    [Header("Flex Past Scroll Limits")]
    [SerializeField] private bool _canFlex = true;
    [SerializeField] private float _flexMaxDistance = 1000f;
    [SerializeField, Range(0f, 1f)] private float _flexInertiaFalloff = 0.85f;
    [SerializeField] private float _flexSnapBackAcceleration = 10f;
    /// <summary>
    /// Maps the fraction of _flexMaxDistance travelled to a display scale: 1 at no overshoot, 0.5
    /// at the full distance. Example: 400 of 1000 samples 0.8 and shows 320.
    /// </summary>
    private readonly AnimationCurve _flexCurve = AnimationCurve.Linear(0f, 1f, 1f, 0.5f);

    private Coroutine _autoScrollRoutine;
    private bool _isBeingDragged;
    private bool _isLocked;

    private RectTransform _scrollArea;
    private Vector2 _scrollVelocity;
    private IScrollContent _content;
    private bool _isContentSmallerThanScrollArea;
    private Rect _limits;
    private Rect _flexLimitsOuter;
    private Rect _flexLimitsInner;
    private float _lastAppliedFlexScaling;
    private Rect _transformedContentRect;

    private Vector2 _dragBegin;
    private Vector2 _dragEnd;
    private Queue<Vector2> _previousDragDeltas;

    public bool isScrolling
    {
      get { return _isBeingDragged || isAutoScrolling || HasInertia(); }
    }

    public bool isAutoScrolling
    {
      get { return _autoScrollRoutine != null; }
    }

    public bool isBeingDragged
    {
      get { return _isBeingDragged; }
    }

    public bool isLocked
    {
      get { return _isLocked; }
    }

    #region Init / Analysis
    /// <summary>
    /// Must run before any drag or update; the delta queue is created here. A container that does
    /// not implement IScrollContent leaves _content null.
    /// </summary>
    public void Init()
    {
      _scrollArea = GetComponent<RectTransform>();
      _content = _contentContainer as IScrollContent;
      _previousDragDeltas = new Queue<Vector2>(_inertiaAverageOverFrames);
    }

    public void Init(Component scrollContent)
    {
      _contentContainer = scrollContent;
      Init();
    }

    private void AnalyzeScrollAndContentAreas()
    {
      Rect scrollableRect = _content.scrollableRect;

      switch (_scrollAxis)
      {
        case ScrollAxis.X:
          _isContentSmallerThanScrollArea = scrollableRect.width < _scrollArea.rect.width;
          break;

        case ScrollAxis.Y:
          _isContentSmallerThanScrollArea = scrollableRect.height < _scrollArea.rect.height;
          break;
        default:
          throw new NotImplementedException();
      }

      // Large content and sliding small content use the full area as limits; otherwise the limits
      // are a content-sized box placed by the chosen handling. Example for centering: area
      // centered at 0 with 400x200 content gives limits min (-200,-100), size (400,200).
      if (!_isContentSmallerThanScrollArea || _whenContentFitsWithinScrollArea == SmallContentHandling.SlideAcrossScrollArea)
      {
        _limits = _scrollArea.rect;
      } else
      {
        switch (_whenContentFitsWithinScrollArea)
        {
          case SmallContentHandling.CenterInScrollArea:
            _limits = new Rect(_scrollArea.rect.center - 0.5f * scrollableRect.size, scrollableRect.size);
            break;

          case SmallContentHandling.ClampToMinOfScrollArea:
            _limits = new Rect(_scrollArea.rect.min, scrollableRect.size);
            break;

          case SmallContentHandling.ClampToMaxOfScrollArea:
            _limits = new Rect(_scrollArea.rect.max - scrollableRect.size, scrollableRect.size);
            break;
          default:
            throw new NotImplementedException();
        }
      }

      // Rebuilt every frame together with the limits, so size changes of either rect are picked
      // up.
      _flexLimitsOuter = _limits.Expand(_flexMaxDistance);
      _flexLimitsInner = _limits.Expand(-_flexMaxDistance);
    }

    private void CalculateLocalContentBounds()
    {
      Rect boundRect = _content.scrollableRect;

      // Brings the content's corners into the scroll area's local space so they compare directly
      // with _limits.
      Vector3 transformedMin = _scrollArea.InverseTransformPoint(_content.transform.TransformPoint(boundRect.min));
      Vector3 transformedMax = _scrollArea.InverseTransformPoint(_content.transform.TransformPoint(boundRect.max));

      _transformedContentRect = Rect.MinMaxRect(transformedMin.x, transformedMin.y, transformedMax.x, transformedMax.y);
    }

    /// Determine if an individual content point is inside, outside (oriented in a direction), or bigger than the scroll area
    /// Useful when trying to determine which row a selected item resides on for scroll-to-view
    public RelativePosition GetContentPointRelativePosition(Vector3 contentPoint, Transform contentTransform)
    {
      // Never returns LargerThanScrollArea; a point on a limit counts as Inside.
      Vector3 transformedPoint = transform.InverseTransformPoint(contentTransform.TransformPoint(contentPoint));

      switch (_scrollAxis)
      {
        case ScrollAxis.X:
          float lowX = _autoScrollUsesFullScrollArea ? _scrollArea.rect.xMin : _limits.xMin;
          float highX = _autoScrollUsesFullScrollArea ? _scrollArea.rect.xMax : _limits.xMax;

          if (transformedPoint.x > highX)
            return RelativePosition.Right;

          return transformedPoint.x < lowX ? RelativePosition.Left : RelativePosition.Inside;

        case ScrollAxis.Y:
          float lowY = _autoScrollUsesFullScrollArea ? _scrollArea.rect.yMin : _limits.yMin;
          float highY = _autoScrollUsesFullScrollArea ? _scrollArea.rect.yMax : _limits.yMax;

          if (transformedPoint.y > highY)
            return RelativePosition.Top;

          return transformedPoint.y < lowY ? RelativePosition.Bottom : RelativePosition.Inside;
        default:
          throw new NotImplementedException();
      }
    }

    /// Determine if an individual content child is inside, outside (oriented in a direction), or bigger than the scroll area
    /// Useful when trying to determine which row a selected item resides on for scroll-to-view
    public RelativePosition GetContentChildRelativePosition(RectTransform contentChildTransform)
    {
      Vector3 transformedMin = transform.InverseTransformPoint(contentChildTransform.TransformPoint(contentChildTransform.rect.min));
      Vector3 transformedMax = transform.InverseTransformPoint(contentChildTransform.TransformPoint(contentChildTransform.rect.max));

      float childMin = 0f;
      float childMax = 0f;

      float limitMin = 0f;
      float limitMax = 0f;

      switch (_scrollAxis)
      {
        case ScrollAxis.X:
          childMin = transformedMin.x;
          childMax = transformedMax.x;

          limitMin = _autoScrollUsesFullScrollArea ? _scrollArea.rect.xMin : _limits.xMin;
          limitMax = _autoScrollUsesFullScrollArea ? _scrollArea.rect.xMax : _limits.xMax;
          break;

        case ScrollAxis.Y:
          childMin = transformedMin.y;
          childMax = transformedMax.y;

          limitMin = _autoScrollUsesFullScrollArea ? _scrollArea.rect.yMin : _limits.yMin;
          limitMax = _autoScrollUsesFullScrollArea ? _scrollArea.rect.yMax : _limits.yMax;
          break;

        default:
          throw new NotImplementedException();
      }

      float childMinDifference = limitMin - childMin;
      float childMaxDifference = limitMax - childMax;

      // Strict comparisons: a child edge lying exactly on a limit counts as outside. Example with
      // limits -300 to 300: a child from -350 to -250 sticks out only below and yields Bottom.
      bool childMaxIsInsideBounds = childMaxDifference > 0f;
      bool childMinIsInsideBounds = childMinDifference < 0f;

      if (childMaxIsInsideBounds && !childMinIsInsideBounds)
      {
        switch (_scrollAxis)
        {
          case ScrollAxis.X:
            return RelativePosition.Left;
          case ScrollAxis.Y:
            return RelativePosition.Bottom;
          default:
            throw new NotImplementedException();
        }
      }

      if (!childMaxIsInsideBounds && childMinIsInsideBounds)
      {
        switch (_scrollAxis)
        {
          case ScrollAxis.X:
            return RelativePosition.Right;
          case ScrollAxis.Y:
            return RelativePosition.Top;
          default:
            throw new NotImplementedException();
        }
      }

      // Both edges outside means the child spans the whole area.
      if (!childMinIsInsideBounds && !childMaxIsInsideBounds)
        return RelativePosition.LargerThanScrollArea;

      return RelativePosition.Inside;
    }

    private void GetLimitInfo(out float limitMin, out float limitMax, out float contentMin, out float contentMax)
    {
      switch (_scrollAxis)
      {
        case ScrollAxis.X:
          limitMin = _limits.xMin;
          limitMax = _limits.xMax;
          contentMin = _transformedContentRect.xMin;
          contentMax = _transformedContentRect.xMax;
          break;

        case ScrollAxis.Y:
          limitMin = _limits.yMin;
          limitMax = _limits.yMax;
          contentMin = _transformedContentRect.yMin;
          contentMax = _transformedContentRect.yMax;
          break;

        default:
          throw new NotImplementedException();
      }
    }
    #endregion

    #region Lock / Unlock and Toggle Flex
    public void Lock()
    {
      _isLocked = true;
    }

    public void Unlock()
    {
      _isLocked = false;
    }

    public void SetFlex(bool flexable)
    {
      _canFlex = flexable;
    }
    #endregion

    #region Scroll Logic
    /// Preferred usage for scrollers is to call DoUpdate from their management script, when relative update order is important.
    /// In cases where you just want the scroller to update whenever possible, use the built-in MonoBehaviour functions.
    private void Update()
    {
      DoUpdate(Time.deltaTime);
    }

    public void DoUpdate(float deltaTime)
    {
      if (!gameObject.activeInHierarchy || !_contentContainer.gameObject.activeInHierarchy)
        return;

      // Both must run before snap-back and inertia, which read the limits and the cached content
      // rect.
      AnalyzeScrollAndContentAreas();
      CalculateLocalContentBounds();

      // Snap-back and inertia are skipped while dragging or auto-scrolling so they don't fight
      // those motions.
      if (!isAutoScrolling && !_isBeingDragged)
      {
        if (_canFlex)
          SnapBackToLimits(_enabledWhenTimeIsPaused ? Time.unscaledDeltaTime : deltaTime);

        if (HasInertia())
          ApplyInertia(_enabledWhenTimeIsPaused ? Time.unscaledDeltaTime : deltaTime);
      }
    }

    /// Preferred usage for scrollers is to call DoLateUpdate from their management script, when relative update order is important.
    /// In cases where you just want the scroller to update whenever possible, use the built-in MonoBehaviour functions.
    private void LateUpdate()
    {
      DoLateUpdate(Time.deltaTime, Time.unscaledDeltaTime);
    }

    public void DoLateUpdate(float deltaTime, float unscaledDeltaTime)
    {
      if (!gameObject.activeInHierarchy || !_contentContainer.gameObject.activeInHierarchy)
        return;

      // Runs after this frame's drag, inertia and auto-scroll moves, so the final position is the
      // one clamped or flexed.
      if (!_canFlex)
        HardClampToLimits();
      else
        SoftFlexPastLimits();

      // Update visibility after we've adjusted for flex
      Vector3 transformedMax = _content.transform.InverseTransformPoint(_scrollArea.TransformPoint(_scrollArea.rect.max));
      // The opposite conversion from CalculateLocalContentBounds: the visible area is expressed in
      // the content's own space.
      Vector3 transformedMin = _content.transform.InverseTransformPoint(_scrollArea.TransformPoint(_scrollArea.rect.min));
      Rect boundingRect = Rect.MinMaxRect(transformedMin.x, transformedMin.y, transformedMax.x, transformedMax.y);
      _content.UpdateVisibility(boundingRect);
    }

    private void Scroll(Vector2 offset)
    {
      _content.transform.localPosition += (Vector3)offset;
      // Keeps the cached rect in step with the moved content, so later checks in the same frame
      // see the new position.
      _transformedContentRect = _transformedContentRect.Offset(offset);
    }

    private void ApplyScrollCorrection(float correction)
    {
      switch (_scrollAxis)
      {
        case ScrollAxis.X:
          Scroll(new Vector2(correction, 0f));
          break;
        case ScrollAxis.Y:
          Scroll(new Vector2(0f, correction));
          break;
        default:
          throw new NotImplementedException();
      }
    }
    #endregion

    #region Drag Logic
    private void CancelManualDrag()
    {
      _isBeingDragged = false;
      _previousDragDeltas.Clear();
      _scrollVelocity.Set(0f, 0f);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
      if (_isLocked || (!_enabledWhenTimeIsPaused && Mathf.Approximately(Time.timeScale, 0f)))
      {
        // Clearing pointerDrag makes the event system stop sending this drag to the object, so
        // OnDrag and OnEndDrag are not called for it.
        eventData.pointerDrag = null;
        return;
      }

      CancelAutoScroll();

      _isBeingDragged = true;
      _dragBegin = eventData.position;
      _dragEnd = _dragBegin;
      _previousDragDeltas.Clear();
    }

    public void OnDrag(PointerEventData eventData)
    {
      if (!_isBeingDragged)
      {
        eventData.pointerDrag = null;
        return;
      }

      // Measured from the previous event rather than from the drag start, so each call scrolls
      // only the new movement.
      Vector2 scrollDelta = (eventData.position - _dragEnd) * _scrollMultiplier;
      _dragEnd = eventData.position;

      switch (_scrollAxis)
      {
        case ScrollAxis.X:
          scrollDelta.y = 0f;
          break;
        case ScrollAxis.Y:
          scrollDelta.x = 0f;
          break;
        default:
          throw new NotImplementedException();
      }

      Scroll(scrollDelta);
      TrackDragDelta(scrollDelta);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
      if (!_isBeingDragged)
      {
        eventData.pointerDrag = null;
        return;
      }

      _isBeingDragged = false;
      // Deltas are per drag event, so with strength 10 recent deltas of 4, 6 and 8 give a velocity
      // of 60 along the axis.
      _scrollVelocity = _inertiaStrength * new Vector2(_previousDragDeltas.Average(delta => delta.x), _previousDragDeltas.Average(delta => delta.y));
      _previousDragDeltas.Clear();
    }

    /// Start a new inertia report if we switch directions (so we don't have inertia fighting the new intended direction)
    private void TrackDragDelta(Vector2 dragDelta)
    {
      if (_previousDragDeltas.Count > 0)
      {
        switch (_scrollAxis)
        {
          case ScrollAxis.X:
            // Peek returns the oldest kept delta; an opposite sign means the drag reversed, so
            // older deltas are dropped.
            if (_previousDragDeltas.Peek().x * dragDelta.x < 0)
              _previousDragDeltas.Clear();
            break;

          case ScrollAxis.Y:
            if (_previousDragDeltas.Peek().y * dragDelta.y < 0)
              _previousDragDeltas.Clear();
            break;
          default:
            throw new NotImplementedException();
        }
      }

      _previousDragDeltas.Enqueue(dragDelta);

      // Keeps only the most recent _inertiaAverageOverFrames deltas for the release average.
      if (_previousDragDeltas.Count > _inertiaAverageOverFrames)
        _previousDragDeltas.Dequeue();
    }
    #endregion

    #region Auto Scroll Logic
    public void AutoScrollTo(RectTransform contentChildTransform, AutoScrollParameters parameters, Action onComplete = null)
    {
      // Returns without calling onComplete when the request is refused.
      if (isLocked || isBeingDragged || isAutoScrolling)
        return;

      // Clearing the velocity stops leftover inertia from resuming once the animation ends.
      CancelManualDrag();
      CancelAutoScroll();

      // A lock makes OnBeginDrag refuse drags for the whole animation.
      if (parameters.lockOnStart)
        Lock();

      // childMin holds the point on the child and childMax the point in the area it should reach.
      float childMax = 0f;
      float childMin = 0f;
      switch (parameters.alignment)
      {
        case AutoScrollAlignment.TargetCentered:
          Vector3 transformedCenter = transform.InverseTransformPoint(contentChildTransform.TransformPoint(contentChildTransform.rect.center));

          switch (_scrollAxis)
          {
            case ScrollAxis.X:
              childMin = transformedCenter.x;
              childMax = _autoScrollUsesFullScrollArea ? _scrollArea.rect.center.x : _limits.center.x;
              break;

            case ScrollAxis.Y:
              childMin = transformedCenter.y;
              childMax = _autoScrollUsesFullScrollArea ? _scrollArea.rect.center.y : _limits.center.y;
              break;
            default:
              throw new NotImplementedException();
          }
          break;

        case AutoScrollAlignment.TargetAlongMininum:
          Vector3 transformedMin = transform.InverseTransformPoint(contentChildTransform.TransformPoint(contentChildTransform.rect.min));

          switch (_scrollAxis)
          {
            case ScrollAxis.X:
              childMin = transformedMin.x;
              childMax = _autoScrollUsesFullScrollArea ? _scrollArea.rect.xMin : _limits.xMin;
              break;

            case ScrollAxis.Y:
              childMin = transformedMin.y;
              childMax = _autoScrollUsesFullScrollArea ? _scrollArea.rect.yMin : _limits.yMin;
              break;
            default:
              throw new NotImplementedException();
          }
          break;

        case AutoScrollAlignment.TargetAlongMaximum:
          Vector3 transformedMax = transform.InverseTransformPoint(contentChildTransform.TransformPoint(contentChildTransform.rect.max));

          switch (_scrollAxis)
          {
            case ScrollAxis.X:
              childMin = transformedMax.x;
              childMax = _autoScrollUsesFullScrollArea ? _scrollArea.rect.xMax : _limits.xMax;
              break;

            case ScrollAxis.Y:
              childMin = transformedMax.y;
              childMax = _autoScrollUsesFullScrollArea ? _scrollArea.rect.yMax : _limits.yMax;
              break;
            default:
              throw new NotImplementedException();
          }
          break;

        // Aligns only the edge that sticks out, which is the smallest move that shows the whole
        // child.
        case AutoScrollAlignment.TargetVisible:
          transformedMin = transform.InverseTransformPoint(contentChildTransform.TransformPoint(contentChildTransform.rect.min));
          transformedMax = transform.InverseTransformPoint(contentChildTransform.TransformPoint(contentChildTransform.rect.max));

          switch (GetContentChildRelativePosition(contentChildTransform))
          {
            case RelativePosition.Bottom:
              childMin = transformedMin.y;
              childMax = _autoScrollUsesFullScrollArea ? _scrollArea.rect.yMin : _limits.yMin;
              break;

            case RelativePosition.Left:
              childMin = transformedMin.x;
              childMax = _autoScrollUsesFullScrollArea ? _scrollArea.rect.xMin : _limits.xMin;
              break;

            case RelativePosition.Top:
              childMin = transformedMax.y;
              childMax = _autoScrollUsesFullScrollArea ? _scrollArea.rect.yMax : _limits.yMax;
              break;

            case RelativePosition.Right:
              childMin = transformedMax.x;
              childMax = _autoScrollUsesFullScrollArea ? _scrollArea.rect.xMax : _limits.xMax;
              break;

            case RelativePosition.Inside:
            case RelativePosition.LargerThanScrollArea:
              // Child is already fully visible OR is too large to fully see. Cancel.
              if (parameters.unlockOnEnd)
                Unlock();

              if (onComplete != null)
                onComplete();

              return;
            default:
              throw new NotImplementedException();
          }
          break;

        default:
          throw new NotImplementedException();
      }

      // Example: a child centre at -250 with the area centre at 0 scrolls the content up by 250.
      float signedDistanceToTravel = childMax - childMin;

      Vector2 totalScrollDelta = new Vector2();
      switch (_scrollAxis)
      {
        case ScrollAxis.X:
          totalScrollDelta.x = signedDistanceToTravel;
          break;
        case ScrollAxis.Y:
          totalScrollDelta.y = signedDistanceToTravel;
          break;
        default:
          throw new NotImplementedException();
      }

      _autoScrollRoutine = StartCoroutine(AutoScrollRoutine(totalScrollDelta, parameters.unlockOnEnd, onComplete));
    }

    /// Scroll the desired total distance over the specified duration (accounting for the desired easing curve).
    private IEnumerator AutoScrollRoutine(Vector2 totalScrollDelta, bool unlockOnEnd, Action onComplete)
    {
      // Scrolls by the change between successive curve samples, so the steps add up to the curve's
      // total change times totalScrollDelta and no absolute start position is needed.
      float previousCurveSample = _autoScrollEasing.Evaluate(0f);
      float progress = 0f;

      while (progress < _autoScrollDuration)
      {
        progress += _enabledWhenTimeIsPaused ? Time.unscaledDeltaTime : Time.deltaTime;

        float currentCurveSample = _autoScrollEasing.Evaluate(progress / _autoScrollDuration);
        Scroll((currentCurveSample - previousCurveSample) * totalScrollDelta);
        previousCurveSample = currentCurveSample;

        yield return null;
      }

      if (unlockOnEnd)
        Unlock();

      // Cleared before the callback so onComplete can start another auto-scroll without being
      // refused.
      _autoScrollRoutine = null;

      if (onComplete != null)
        onComplete();
    }
    #endregion

    #region Inertia Logic
    private void CancelAutoScroll()
    {
      if (_autoScrollRoutine != null)
      {
        StopCoroutine(_autoScrollRoutine);
        _autoScrollRoutine = null;
      }
    }

    private bool HasInertia()
    {
      // Squared magnitudes avoid a square root. Velocity between the end and begin thresholds is
      // kept but not applied until something raises it.
      return _scrollVelocity.sqrMagnitude > (_inertiaBeginThreshold * _inertiaBeginThreshold);
    }

    private void ApplyInertia(float deltaTime)
    {
      Scroll(_scrollVelocity * deltaTime);
      // Falloff is per call, not per second. Example: at 0.95 the speed is about 60% of its start
      // after 10 calls.
      _scrollVelocity *= _inertiaFalloff;

      if (_scrollVelocity.sqrMagnitude <= (_inertiaEndThreshold * _inertiaEndThreshold))
        _scrollVelocity.Set(0f, 0f);
    }
    #endregion

    #region Flex Logic
    /// When we've flexed, slow the outward motion and begin pulling towards the flex start point.
    private void SnapBackToLimits(float deltaTime)
    {
      float limitMin, limitMax, contentMin, contentMax;
      GetLimitInfo(out limitMin, out limitMax, out contentMin, out contentMax);

      // Sets velocity only; the movement comes from ApplyInertia, which runs after this in
      // DoUpdate.
      if (!_isContentSmallerThanScrollArea)
      {
        if (contentMax < limitMax)        // Content is past upper limit
          SnapToLimit(contentMax, limitMax, deltaTime);
        else if (contentMin > limitMin)   // Content is past lower limit
          SnapToLimit(contentMin, limitMin, deltaTime);
      } else
      {
        if (contentMax > limitMax)        // Content is being forced past upper limit
          SnapToLimit(contentMax, limitMax, deltaTime);
        else if (contentMin < limitMin)   // Content is being forced past lower limit
          SnapToLimit(contentMin, limitMin, deltaTime);
      }
    }

    private void SnapToLimit(float edge, float limit, float deltaTime)
    {
      bool overFlexed = (limit > edge);

      float currentScrollingVelocity;
      switch (_scrollAxis)
      {
        case ScrollAxis.X:
          currentScrollingVelocity = _scrollVelocity.x;
          break;
        case ScrollAxis.Y:
          currentScrollingVelocity = _scrollVelocity.y;
          break;
        default:
          throw new NotImplementedException();
      }

      // Apply falloff against current motion if we're pulling against the desired motion
      if ((overFlexed && currentScrollingVelocity < 0) || (!overFlexed && currentScrollingVelocity > 0))
        currentScrollingVelocity *= _flexInertiaFalloff;

      // Gradually accelerate towards the correct limit
      currentScrollingVelocity += (overFlexed) ? _flexSnapBackAcceleration : -_flexSnapBackAcceleration;

      // Predicts this frame's position to catch an overshoot before inertia applies it.
      float edgeDelta = edge + currentScrollingVelocity * deltaTime;

      // We would overshoot the limit this frame - apply a correction and terminate velocity
      if ((overFlexed && edgeDelta >= limit) || (!overFlexed && edgeDelta <= limit))
      {
        // Lands the edge exactly on the limit, and the zeroed velocity stops inertia carrying it
        // past.
        ApplyScrollCorrection(limit - edge);
        _scrollVelocity.Set(0f, 0f);
      }
      else  // Otherwise update our velocity tracks
      {
        switch (_scrollAxis)
        {
          case ScrollAxis.X:
            _scrollVelocity.x = currentScrollingVelocity;
            break;
          case ScrollAxis.Y:
            _scrollVelocity.y = currentScrollingVelocity;
            break;
          default:
            throw new NotImplementedException();
        }
      }
    }

    /// Collapse back to the upper / lower scroll limits.
    private void HardClampToLimits()
    {
      float limitMin, limitMax, contentMin, contentMax;
      GetLimitInfo(out limitMin, out limitMax, out contentMin, out contentMax);

      float correction = 0f;
      if (!_isContentSmallerThanScrollArea)
      {
        if (contentMax < limitMax) // Content is past upper limit
          correction = limitMax - contentMax;
        else if (contentMin > limitMin) // Content is past lower limit
          correction = limitMin - contentMin;
      }
      else
      {
        if (contentMax > limitMax) // Content is being forced past upper limit
          correction = limitMax - contentMax;
        else if (contentMin < limitMin) // Content is being forced past lower limit
          correction = limitMin - contentMin;
      }

      // Skips tiny corrections that float noise would otherwise produce.
      if (!Mathf.Approximately(correction, 0f))
        ApplyScrollCorrection(correction);
    }

    /// Allow the content to extend past the scroll area limits, by the flex amount, while still fully visible onscreen
    /// Subgoals:
    ///   a) Always maintain a correct application of the flex curve so it appears smooth regardless of swipe speed
    ///   b) Slightly hysteretic
    private void SoftFlexPastLimits()
    {
      // With content that covers the area, the limits are a box the content must cover; with small
      // content they are a box it must stay within, so each branch tests the opposite edges.
      float limitMin, limitMax, contentMin, contentMax;
      GetLimitInfo(out limitMin, out limitMax, out contentMin, out contentMax);

      // Always reset flex scaling to 0 first, so we don't accrue flex over time when we don't have content past the scroll limits
      float flexCorrection = 0f;

      if (!_isContentSmallerThanScrollArea)
      {
        if (contentMax < limitMax) // Content is past upper limit
        {
          float limitToEase = (_scrollAxis == ScrollAxis.X) ? _flexLimitsInner.xMax : _flexLimitsInner.yMax;  // Once we've eased to this limit, if user is still swiping, continue to ease to the max limit
          if (contentMax < limitToEase)
          {
            flexCorrection = limitToEase - contentMax;   // If content is already past the ease limit, magically adjust into the visible area, towards the upper limit
            // 0.5 is the flex curve's value at the full flex distance, so next frame's reversal
            // treats the content as flexed exactly that far.
            _lastAppliedFlexScaling = 0.5f;
          }
          else
          {
            FlexToLimit(contentMax, limitMax);
          }
        }
        else if (contentMin > limitMin) // Content is past lower limit
        {
          float limitToEase = (_scrollAxis == ScrollAxis.X) ? _flexLimitsInner.xMin : _flexLimitsInner.yMin;  // Once we've eased to this limit, if user is still swiping, continue to ease to the min limit
          if (contentMin > limitToEase)
          {
            flexCorrection = limitToEase - contentMin; // If content is already past the ease limit, magically adjust into the visible area, towards the lower limit
            _lastAppliedFlexScaling = 0.5f;
          }
          else
          {
            FlexToLimit(contentMin, limitMin);
          }
        }
        else
        {
          // Clearing the scaling keeps a finished flex from inflating the next overshoot's
          // distance.
          _lastAppliedFlexScaling = 0f; // Otherwise neither limit is being flexed for this scrollable
        }
      }
      else // Content is LARGER than the limits, and being clamped inside of them
      {
        if (contentMax > limitMax) // Content's upper clamp is being forced past upper limit
        {
          float limitToEase = (_scrollAxis == ScrollAxis.X) ? _flexLimitsOuter.xMax : _flexLimitsOuter.yMax;  // Once we've eased to this limit, if user is still swiping, continue to ease to the max limit
          if (contentMax > limitToEase)
          {
            flexCorrection = limitToEase - contentMax; // If content clamp is already past the ease limit, magically adjust into the visible area, towards the upper limit
            _lastAppliedFlexScaling = 0.5f;
          }
          else
          {
            FlexToLimit(contentMax, limitMax);
          }
        }
        else if (contentMin < limitMin) // Content's lower clamp is being forced past the lower limit
        {
          float limitToEase = (_scrollAxis == ScrollAxis.X) ? _flexLimitsOuter.xMin : _flexLimitsOuter.yMin;  // Once we've eased to this limit, if user is still swiping, continue to ease to the min limit
          if (contentMin < limitToEase)
          {
            flexCorrection = limitToEase - contentMin; // If content clamp is already past the ease limit, magically adjust into the visible area, towards the lower limit
            _lastAppliedFlexScaling = 0.5f;
          }
          else
          {
            FlexToLimit(contentMin, limitMin);
          }
        }
        else
        {
          _lastAppliedFlexScaling = 0f;
        }
      }

      // Only the jump-to-ease-limit cases set this; FlexToLimit applies its own correction.
      if (!Mathf.Approximately(flexCorrection, 0f))
      {
        ApplyScrollCorrection(flexCorrection);
      }
    }

    /// Always get an accurate sample for the flex curve, regardless of framerate / speed of the swiping using the reverse geometric series pattern
    private void FlexToLimit(float edge, float limit)
    {
      bool overFlexed = (limit > edge);

      // Convert to a distance that doesn't decrease over time from our flexing
      float distancePastLimit = overFlexed ? (limit - edge) : (edge - limit);
      ReversePreviousFlex(ref distancePastLimit);

      // Sample flex curve with the true distance past the limit (accrues some imprecision when we have low framerate)
      float flexScaling = _flexCurve.Evaluate(distancePastLimit / _flexMaxDistance);
      float effectiveFlexDistance = distancePastLimit * flexScaling;

      float edgeDelta = overFlexed ? (limit - effectiveFlexDistance) : (limit + effectiveFlexDistance);

      ApplyScrollCorrection(edgeDelta - edge);
      _lastAppliedFlexScaling = flexScaling;
    }

    /// <summary>
    /// A zero scaling means no flex was applied last frame, so the distance is already the raw one;
    /// skipping the division also avoids dividing by zero.
    /// </summary>
    private void ReversePreviousFlex(ref float distancePastLimit)
    {
      if (!Mathf.Approximately(_lastAppliedFlexScaling, 0f))
      {
        distancePastLimit = distancePastLimit / _lastAppliedFlexScaling;
      }
    }
    #endregion
  }
}
