using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs queued steps (dialogs, plot points, rewards) one at a time, in the order they were queued.
/// Each step is started with an end action and counts as running until it calls it; calling it
/// again does nothing. While delaySequence is set (a screen is still scrolling to what the next
/// step shows), no new step starts.
/// </summary>
public class SequenceService : ServiceBase, IResettable
{
    #region Singleton

    private static SequenceService _instance;

    public static SequenceService instance
    {
        get
        {
            // Found lazily in the scene. Reset clears the cache so the next access searches again.
            _instance = _instance ?? FindObjectOfType<SequenceService>();
            if (_instance != null)
            {
                _instance.RegisterForReset();
            }

            return _instance;
        }
    }

    void IResettable.Reset()
    {
        _instance = null;
    }

    #endregion

    #region Private Members

    private readonly Queue<SequenceStartCallback> _queue = new Queue<SequenceStartCallback>();

    /// <summary>
    /// Identifies the running step, so an end action of an earlier step cannot end a later one.
    /// </summary>
    private int _activeSequenceId;

    private bool _isSequenceActive;

    private bool _delaySequence;

    /// <summary>
    /// Set while TryStartNextSequence is starting steps.
    /// </summary>
    private bool _isStartingSequences;

    #endregion

    #region Properties

    /// <summary>
    /// True while a step has started and not yet ended.
    /// </summary>
    public bool isSequenceActive
    {
        get { return _isSequenceActive; }
    }

    /// <summary>
    /// Holds back the next step while set. Screens set it while they scroll to what a step shows and
    /// clear it when the scroll is done; steps that wait on the scroll poll it as well.
    /// </summary>
    public bool delaySequence
    {
        get { return _delaySequence; }
        set
        {
            _delaySequence = value;
            if (!_delaySequence)
            {
                TryStartNextSequence();
            }
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Queues a step; it starts at once when nothing else is running.
    /// </summary>
    public void QueueSequence(SequenceStartCallback sequence)
    {
        if (sequence == null)
        {
            return;
        }

        _queue.Enqueue(sequence);
        TryStartNextSequence();
    }

    /// <summary>
    /// A step that only waits the given seconds, e.g. to leave a pause between two rewards.
    /// </summary>
    public SequenceStartCallback WaitForSecondsSequence(float seconds)
    {
        return onSequenceEnd => StartCoroutine(WaitForSecondsCoroutine(seconds, onSequenceEnd));
    }

    #endregion

    #region Unity Methods

    private void Update()
    {
        TryStartNextSequence();
    }

    #endregion

    #region Private Methods

    private void TryStartNextSequence()
    {
        if (_isStartingSequences)
        {
            return;
        }

        _isStartingSequences = true;
        // A step ending from inside its own start starts the next one in this loop, not by
        // recursion.
        while (!_isSequenceActive && !_delaySequence && _queue.Count > 0)
        {
            SequenceStartCallback sequence = _queue.Dequeue();
            int sequenceId = ++_activeSequenceId;
            _isSequenceActive = true;

            Action onSequenceEnd = () =>
            {
                if (_isSequenceActive && _activeSequenceId == sequenceId)
                {
                    _isSequenceActive = false;
                    TryStartNextSequence();
                }
            };

            try
            {
                sequence(onSequenceEnd);
            }
            catch (Exception e)
            {
                // A step that fails to start ends, so the queue keeps going.
                SoltaVex.Core.Debug.LogException(e);
                onSequenceEnd();
            }
        }
        _isStartingSequences = false;
    }

    private IEnumerator WaitForSecondsCoroutine(float seconds, Action onSequenceEnd)
    {
        yield return new WaitForSeconds(seconds);
        onSequenceEnd();
    }

    #endregion
}
