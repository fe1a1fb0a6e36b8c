/*
 * Stores a completion callback given to Setup and calls it each time its animation reports
 * completion. CleanUp clears the callback, so later completions do nothing.
 */
using System;
using UnityEngine;

public class BossPrizeItem : MonoBehaviour
{
    Action _onAnimationComplete;

    #region Setup / Cleanup
    public void Setup(Action onAnimationComplete)
    {
        _onAnimationComplete = onAnimationComplete;
    }
    #endregion Setup / Cleanup

    #region Callbacks
    
    public void HandleAnimationComplete()
    {
        if(_onAnimationComplete != null)
        {
            _onAnimationComplete();
        }
    }
    #endregion

    public void CleanUp()
    {
        _onAnimationComplete = null;
    }
}
