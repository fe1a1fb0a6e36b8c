/*
 * Drives a looping cosine scale pulse from Update. Play captures the resting scale once and starts
 * the clock, and Stop or disabling the object puts the resting scale back.
 */
using UnityEngine;

/// <summary>
/// Pulses its object's scale while playing; stopping returns it to its resting scale.
/// </summary>
public class PulseUI : MonoBehaviour
{
    [SerializeField]
    private float _pulseScale = 1.1f;
    [SerializeField]
    private float _pulsesPerSecond = 1.5f;
    [SerializeField]
    private bool _playOnEnable = false;

    private Vector3 _restingScale = Vector3.one;
    private bool _hasRestingScale;
    private bool _isPlaying;
    private float _time;

    public bool isPlaying { get { return _isPlaying; } }

    private void OnEnable()
    {
        if (_playOnEnable)
        {
            Play();
        }
    }

    private void OnDisable()
    {
        Stop();
    }

    public void Play()
    {
        // The scale is captured only on the first Play, so a later Play during a pulse does not
        // take an enlarged scale as the resting one.
        if (!_hasRestingScale)
        {
            _restingScale = transform.localScale;
            _hasRestingScale = true;
        }

        // Calling Play while already playing keeps the current phase.
        if (!_isPlaying)
        {
            _time = 0f;
            _isPlaying = true;
        }
    }

    public void Stop()
    {
        _isPlaying = false;
        if (_hasRestingScale)
        {
            transform.localScale = _restingScale;
        }
    }

    private void Update()
    {
        if (!_isPlaying)
        {
            return;
        }

        _time += Time.deltaTime;
        // 0 at rest, 1 at the top of each pulse.
        float phase = (1f - Mathf.Cos(_time * _pulsesPerSecond * 2f * Mathf.PI)) * 0.5f;
        // Example: at 1.5 pulses per second, one pulse lasts about 0.67 s; at 0.33 s the phase is
        // 1 and the scale is 1.1 times the resting scale.
        transform.localScale = _restingScale * Mathf.Lerp(1f, _pulseScale, phase);
    }
}
