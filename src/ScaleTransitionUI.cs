/*
 * Animates the object's local scale toward one of two serialized scales over a fixed duration,
 * advanced each frame by Update. Shrink and Grow take the current scale as the start, so a
 * transition started part-way resumes from wherever the scale is. Disabling the object
 * mid-transition snaps it to its target, so it is never left between scales.
 */
using UnityEngine;

/// <summary>
/// Moves its object between a small and a large scale, e.g. a screen button growing while its
/// screen is shown.
/// </summary>
public class ScaleTransitionUI : MonoBehaviour
{
    [SerializeField]
    private Vector3 _smallScale = Vector3.one;
    [SerializeField]
    private Vector3 _largeScale = new Vector3(1.2f, 1.2f, 1f);
    [SerializeField]
    private float _duration = 0.15f;

    private Vector3 _targetScale;
    private Vector3 _startScale;
    private float _time;
    private bool _transitioning;

    public void Shrink()
    {
        StartTransition(_smallScale);
    }

    public void Grow()
    {
        StartTransition(_largeScale);
    }

    private void StartTransition(Vector3 targetScale)
    {
        _startScale = transform.localScale;
        _targetScale = targetScale;
        _time = 0f;

        // With no duration, or while Update isn't running, the target is applied at once;
        // otherwise Update would never finish, or would divide by zero.
        if (_duration <= 0f || !isActiveAndEnabled)
        {
            transform.localScale = targetScale;
            _transitioning = false;
            return;
        }

        _transitioning = true;
    }

    private void Update()
    {
        if (!_transitioning)
        {
            return;
        }

        _time += Time.deltaTime;
        // Example: duration 0.15 with 0.075 s elapsed gives t = 0.5, halfway between start and
        // target; clamping stops a long frame from overshooting.
        float t = Mathf.Clamp01(_time / _duration);
        transform.localScale = Vector3.Lerp(_startScale, _targetScale, t);
        if (t >= 1f)
        {
            _transitioning = false;
        }
    }

    private void OnDisable()
    {
        if (_transitioning)
        {
            transform.localScale = _targetScale;
            _transitioning = false;
        }
    }
}
