using UnityEngine;

/// <summary>
/// State machine behavior to notify the Map Screen when Cory has finished his event animation.
/// </summary>
public class CoryAnimationBehavior : StateMachineBehaviour
{
    // Called when an animation is finished.
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Notify the screen that is a parent to this object.
        animator.GetComponentInParent<MapScreen>().CoryAnimationDone();
    }
}
