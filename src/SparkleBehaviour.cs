/*
 * When its animator state exits, calls HandleAnimationComplete on the object's Sparkle, if one is
 * present.
 */
using UnityEngine;

public class SparkleBehaviour : StateMachineBehaviour {

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(null != animator.GetComponent<Sparkle>())
        {
            animator.GetComponent<Sparkle>().HandleAnimationComplete();
        }
    }

}
