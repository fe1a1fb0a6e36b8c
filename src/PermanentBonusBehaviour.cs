/*
 * On leaving its animator state, calls FinishPermanentDisplay on the MapItemTimer that shares the
 * animator's GameObject.
 */
using UnityEngine;

public class PermanentBonusBehaviour : StateMachineBehaviour {
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
        MapItemTimer mapItemTimer = animator.GetComponent<MapItemTimer>();
        mapItemTimer.FinishPermanentDisplay();
    }
}
