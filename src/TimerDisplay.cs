/*
 * Base for countdown labels: subclasses supply the remaining time, its formatting and a completion
 * message. The text refreshes on enable and then about once per second.
 */
using System;
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public abstract class TimerDisplay : MonoBehaviour
{
    private TextMeshProUGUI _text;
    private float _timer;

    protected abstract TimeSpan GetRemainingTime();
    protected abstract string GetRemainingTimeFormatted(TimeSpan remainingTime);
    protected abstract string GetCompletedMessage();

    protected virtual void OnEnable()
    {
        _text = GetComponent<TextMeshProUGUI>();
        UpdateTimerText();
    }

    void Update()
    {
        _timer += Time.deltaTime;
        if (_timer >= 1.0f)
        {
            _timer = 0.0f;
            UpdateTimerText();
        }
    }

    protected virtual void UpdateTimerText()
    {
        TimeSpan remaining = GetRemainingTime();
        // Zero or negative remaining time shows the completion message.
        bool hasTimeLeft = remaining.TotalSeconds > 0;
        _text.text = hasTimeLeft ? GetRemainingTimeFormatted(remaining) : GetCompletedMessage();
    }
}
