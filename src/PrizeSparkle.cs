/*
 * Holds a callback and a prize count for an animated prize sparkle. HandlePrizeCountUpdate writes
 * the stored count into the optional label. HandleAnimationComplete, which PrizeSparkleBehaviour
 * calls when an animator state exits, runs the callback until CleanUp clears it.
 */
using System;
using SoltaVex.Services;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PrizeSparkle : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI _prizeCountText;
    
    System.Action _onAnimationComplete;
    int _newPrizeCount;

    public void Setup(System.Action onAnimationComplete, int newPrizeCount)
    {
        _onAnimationComplete = onAnimationComplete;
        _newPrizeCount = newPrizeCount;
    }
    
    public void HandlePrizeCountUpdate()
    {
        if(null!=_prizeCountText)
        {
            _prizeCountText.text = _newPrizeCount.ToString();
        }

    }

    public void HandleAnimationComplete()
    {
        
        if (_onAnimationComplete != null)
        {
            _onAnimationComplete.Invoke();
        }
    }

    /// <summary>
    /// With the callback cleared, any later state exits invoke nothing.
    /// </summary>
    public void CleanUp()
    {
        _onAnimationComplete = null;
    }
    
    
}
