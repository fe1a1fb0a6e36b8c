/*
 * On animator state exit, tells the nearest NewCharacterDialog or subclass, on or above the
 * animator, that its animation finished.
 */
using UnityEngine;

public class NewCharacterPresentationBehaviour : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var character = animator.GetComponentInParent<NewCharacterDialog>();

        if (null != character)
        {
            character.HandleAnimationComplete();
        }
    }
}
