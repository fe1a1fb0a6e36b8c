/*
 * Animator state hook that, on leaving its state, passes completion to a BossPrizeItem on the
 * animator's object, if one is there.
 */
using UnityEngine;

public class BossPrizeItemBehaviour : StateMachineBehaviour {
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(null != animator.GetComponent<BossPrizeItem>())
        {
            animator.GetComponent<BossPrizeItem>().HandleAnimationComplete();
        }
    }
}
