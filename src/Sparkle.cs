using UnityEngine;

/// <summary>
/// Script put on the sparkle animation that POPS upon collection.
/// </summary>
public class Sparkle : MonoBehaviour {

    System.Action _onAnimationComplete;

	public void Setup(System.Action onAnimationComplete)
    {
        _onAnimationComplete = onAnimationComplete;
    }

    /// <summary>
    /// Called by the state machine behaviour.
    /// </summary>
    public void HandleAnimationComplete()
    {
        // After CleanUp the callback is null and completion is ignored.
        if (_onAnimationComplete != null)
        {
            _onAnimationComplete();
        }
    }

    /// <summary>
    /// Clean up any references.
    /// </summary>
    public void CleanUp()
    {
        // Drops the callback so a later state exit doesn't invoke it.
        _onAnimationComplete = null;
    }
}
