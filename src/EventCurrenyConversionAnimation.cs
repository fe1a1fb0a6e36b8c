/*
 * When the animator leaves this state, enables the collect button of the complete dialog on the
 * same object and then freezes the animator.
 */
using UnityEngine;

public class EventCurrenyConversionAnimation : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        AbstractEventCompleteDialog eventCompleteDialog = animator.GetComponent<AbstractEventCompleteDialog>();

        if (eventCompleteDialog != null)
        {
            eventCompleteDialog.EnableCollectButton();
        }

        // A speed of zero holds the animator on its current frame.
        animator.speed = 0f;
    }
}
