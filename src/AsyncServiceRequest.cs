/*
 * One-shot callback holder: callers register paired success and error listeners, then a single
 * Success or Error call invokes the matching list in registration order and clears both lists.
 * Each registration therefore fires at most once, and the delayed variants wait one frame first
 * when run as coroutines.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class AsyncServiceRequest<TOutput, TError>
{
    private List<Action<TOutput>> _onCompleteListeners;
    private List<Action<TError>> _onErrorListeners;

    public AsyncServiceRequest()
    {
        _onCompleteListeners = new List<Action<TOutput>>();
        _onErrorListeners = new List<Action<TError>>();
    }

    /// <summary>
    /// Each call adds one entry to each list, so the two lists stay the same length.
    /// </summary>
    public void AddListener(Action<TOutput> onSuccess, Action<TError> onError)
    {
        _onCompleteListeners.Add(onSuccess);
        _onErrorListeners.Add(onError);
    }

    public IEnumerator DelayedSuccess(TOutput data)
    {
        // Yielding 0 in a coroutine waits one frame before notifying.
        yield return 0;
        Success(data);
    }

    public void Success(TOutput data)
    {
        foreach (var onCompleteListener in _onCompleteListeners)
        {
            onCompleteListener(data);
        }

        ClearRequest();
    }

    public IEnumerator DelayedError(TError error)
    {
        yield return 0;
        Error(error);
    }

    public void Error(TError error)
    {
        foreach (var onErrorListener in _onErrorListeners)
        {
            onErrorListener(error);
        }

        ClearRequest();
    }

    /// <summary>
    /// Both lists are cleared after either outcome, so the listeners for the other outcome are
    /// dropped.
    /// </summary>
    private void ClearRequest()
    {
        _onCompleteListeners.Clear();
        _onErrorListeners.Clear();
    }

    /// <summary>
    /// True from the first AddListener until Success or Error runs.
    /// </summary>
    public bool HasPendingRequest()
    {
        return _onCompleteListeners.Count > 0 || _onErrorListeners.Count > 0;
    }
}
