/*
 * A reward overlay that plays triggers on its Animator and switches canvas sorting overrides for
 * its current and final reward visuals. It reports back through rewardOverlayAnimDone, which
 * RewardOverlayBehaviour sets when an animator state exits.
 */
using UnityEngine;

public class RewardOverlay : MonoBehaviour, IDuplicatable {
	[SerializeField] GameObject _currentReward;
	[SerializeField] GameObject _finalReward;

	RewardTrackerDisplay _rewardTrackerDisplay;

	bool _rewardOverlayAnimDone;

	public bool rewardOverlayAnimDone {
		get { return _rewardOverlayAnimDone; }
		set { _rewardOverlayAnimDone = value;}
	}

	public void Setup (RewardTrackerDisplay rewardTrackerDisplay) {
		_rewardTrackerDisplay = rewardTrackerDisplay;
	}
	
	/// <summary>
	/// Does nothing until Setup has supplied a tracker display.
	/// </summary>
	void AnimatorUpdateDots() {
		if (null != _rewardTrackerDisplay) {
			_rewardTrackerDisplay.AnimatorUpdateDots();
		}
	}

	public GameObject CreateVisualDuplicate() {
		// The copy has its RewardOverlay removed, so only the visuals remain and it cannot act as
		// an overlay.
		GameObject duplicate = Object.Instantiate(gameObject);
		RewardOverlay script = duplicate.GetComponent<RewardOverlay>();
		Object.Destroy(script);

		return duplicate;
	}

	public bool IsReadyToDuplicate() {
		return true;
	}

	public void PlayAnimation(string animTrigger) {
		// The flag stays false until SetAnimationDone runs on state exit, so callers can wait on
		// it.
		_rewardOverlayAnimDone = false;

		// Only "Reward Idle" turns sorting overrides on; every other trigger turns them off.
		if (animTrigger != "Reward Idle") {
			_currentReward.GetComponent<Canvas>().overrideSorting = false;
			_finalReward.GetComponent<Canvas>().overrideSorting = false;
		}
		else {
			ClearSortingLayer();
		}
		
		GetComponent<Animator>().SetTrigger(animTrigger);
	}

	public void SetAnimationDone() {
		_rewardOverlayAnimDone = true;
	}
	
	public void ClearSortingLayer() {
		_currentReward.GetComponent<Canvas>().overrideSorting = true;
		_finalReward.GetComponent<Canvas>().overrideSorting = true;
	}
}
