using System.Collections;
using UnityEngine;

/// <summary>
/// Tween coroutines: each moves a transform over a duration, shaped by an easing curve, and ends
/// exactly at the target.
/// </summary>
public static class Auto
{
    /// <summary>
    /// Moves the transform's local position to target.
    /// </summary>
    public static IEnumerator MoveTo(Transform transform, Vector2 target, float duration, EaseType easeType)
    {
        Vector3 start = transform.localPosition;
        Vector3 end = new Vector3(target.x, target.y, start.z);
        float time = 0f;

        while (time < duration && transform != null)
        {
            time += Time.deltaTime;
            float t = Evaluate(easeType, Mathf.Clamp01(time / duration));
            transform.localPosition = Vector3.LerpUnclamped(start, end, t);
            yield return null;
        }

        if (transform != null)
        {
            transform.localPosition = end;
        }
    }

    /// <summary>
    /// Moves the transform in world space to target along a curve that leaves the start point in
    /// startDirection (a quadratic curve whose control point lies that way, half the distance out).
    /// </summary>
    public static IEnumerator CurveToWorld(Transform transform, Vector2 startDirection, Vector2 target, float duration, Ease ease)
    {
        Vector3 start = transform.position;
        Vector3 end = new Vector3(target.x, target.y, start.z);
        float distance = Vector3.Distance(start, end);
        Vector3 control = start + (Vector3)(startDirection.normalized * (distance * 0.5f));
        float time = 0f;

        while (time < duration && transform != null)
        {
            time += Time.deltaTime;
            float t = Evaluate(ease, Mathf.Clamp01(time / duration));
            float u = 1f - t;
            transform.position = (u * u) * start + (2f * u * t) * control + (t * t) * end;
            yield return null;
        }

        if (transform != null)
        {
            transform.position = end;
        }
    }

    private static float Evaluate(Ease ease, float t)
    {
        switch (ease)
        {
            case Ease.EaseIn:
                return t * t;
            case Ease.EaseOut:
                return t * (2f - t);
            case Ease.EaseInOut:
                return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
            default:
                return t;
        }
    }

    private static float Evaluate(EaseType easeType, float t)
    {
        switch (easeType)
        {
            case EaseType.EaseIn:
                return Evaluate(Ease.EaseIn, t);
            case EaseType.EaseOut:
                return Evaluate(Ease.EaseOut, t);
            case EaseType.EaseInOut:
                return Evaluate(Ease.EaseInOut, t);
            default:
                return Evaluate(Ease.Linear, t);
        }
    }
}
