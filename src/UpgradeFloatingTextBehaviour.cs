/*
 * When its animator state exits, calls HandleAnimationComplete on the UpgradeFloatingText beside
 * the animator, running that text's stored callback.
 */
using UnityEngine;

public class UpgradeFloatingTextBehaviour : StateMachineBehaviour {
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        UpgradeFloatingText upgradeFloatingText = animator.GetComponent<UpgradeFloatingText>();
        upgradeFloatingText.HandleAnimationComplete();
    }
}
