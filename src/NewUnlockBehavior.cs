/*
 * When its animator state exits, notifies the animator's ItemPresentation that the animation is
 * finished.
 */
using UnityEngine;

public class NewUnlockBehavior : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.GetComponent<ItemPresentation>().HandleAnimationComplete();
	}
}
