/*
 * Stores a callback from Setup and runs it when HandleOpenAnimationComplete reports the opening
 * animation finished; CleanUp clears it so later calls do nothing.
 */
using UnityEngine;
using System;

public class Crate : MonoBehaviour
{
    private Action _onAnimationComplete;

    public void Setup(Action onAnimationComplete)
    {
        _onAnimationComplete = onAnimationComplete;
    }

    public void HandleOpenAnimationComplete()
    {
        if (_onAnimationComplete != null)
        {
            _onAnimationComplete();
        }
    }

    public void CleanUp()
    {
        _onAnimationComplete = null;
    }
}
