using UnityEngine;

public class CrateDialogItemBehaviour : StateMachineBehaviour
{

    // OnStateEnter is called when a transition starts and the state machine starts to evaluate this state
    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Forwards state entry to any ICrateItemDisplay on the animator's object as an
        // animation-complete signal.
        if(animator.GetComponent<ICrateItemDisplay>() != null)
        {
            animator.GetComponent<ICrateItemDisplay>().HandleAnimationComplete();
        }
    }
}
