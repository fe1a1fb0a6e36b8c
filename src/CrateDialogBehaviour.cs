using UnityEngine;

public class CrateDialogBehaviour : StateMachineBehaviour
{

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Entering this state marks the end of a card animation. It clears the playing flag so the
        // next tap advances instead of skipping.
        if (null != animator.GetComponent<CrateDialog>())
        {
            animator.GetComponent<CrateDialog>().HandleAnimationComplete();
        }
        else if (null != animator.GetComponent<FinaleCrateDialog>())
        {
            animator.GetComponent<FinaleCrateDialog>().HandleAnimationComplete();
        }
    }
}
