using UnityEngine;

/// <summary>
/// State machine behavior to notify the New Business Dialog when the showing animation
/// is finished.
/// </summary>
public class NewBusinessPresentationBehaviour : StateMachineBehaviour
{
    // Called when an animation is finished.
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        NewBusinessDialog dialog = animator.GetComponentInParent<NewBusinessDialog>();

        // The animator may have no NewBusinessDialog above it, and then the state exit does
        // nothing.
        if (null != dialog)
        {
            // Notify the dialog that the animation has finished
            dialog.HandleAnimationComplete();
        }
    }
}
