using UnityEngine;

public class CrateBehaviour : StateMachineBehaviour
{

    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Only leaving the TrunkOpening state notifies the Crate. For a dialog-spawned chest, that
        // notification starts the reward reveal.
        if (null != animator.GetComponent<Crate>())
        {
            if (stateInfo.IsName("TrunkOpening"))
            {
                animator.GetComponent<Crate>().HandleOpenAnimationComplete();
            }
        }
    }
}
