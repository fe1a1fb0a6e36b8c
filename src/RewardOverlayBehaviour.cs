/*
 * When the animator leaves a state, the RewardOverlay on the same object, if present, is marked as
 * done.
 */
using UnityEngine;

public class RewardOverlayBehaviour : StateMachineBehaviour {
	override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
		if (null != animator.GetComponent<RewardOverlay>()) {
			animator.GetComponent<RewardOverlay>().SetAnimationDone();
		}
	}

	string _stateString;
}
