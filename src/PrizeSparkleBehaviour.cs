/*
 * An animator state behaviour that tells a PrizeSparkle on the same GameObject its state has
 * exited. It does nothing if that object has no PrizeSparkle.
 */
using UnityEngine;
using SoltaVex;

public class PrizeSparkleBehaviour : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (null != animator.GetComponent<PrizeSparkle>())
        {
            animator.GetComponent<PrizeSparkle>().HandleAnimationComplete();
        }
        
    }
}
