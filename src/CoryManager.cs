/*
 * Tracks which of the current season's active businesses auto-collect and drives a looping
 * animation of Cory visiting them. _automatedBusinesses mirrors the season's activeBusinesses list
 * by index, with null for businesses that do not auto-collect. After a delay, WaitToPlayNext calls
 * PlayNext, which either asks the map screen to play Cory at the next valid business or schedules
 * another wait. Initialize must run first so the default parent is set and content or event
 * changes rebuild the list or stop the loop. _firstAutomation stays true until a business is
 * automated, and while it is true PlayNext never plays.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class CoryManager : MonoBehaviour {
	public enum Animation {
		Left,
		Right,
		Idle
	}

	[SerializeField] private Animator _animator;
	[SerializeField] private float[] _timingArray;

	private static CoryManager _instance = null;
	public static CoryManager instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType<CoryManager>();
				Debug.LogWarning("No CoryManager found. This is a singleton that should always have an instance.");
			}

			return _instance;
		}
	}

	/// <summary>
	/// The array has the same length and order as activeBusinesses, so an index in one names the
	/// same business in the other.
	/// </summary>
	private BusinessData[] _automatedBusinesses;
	private int _index;
	private bool _firstAutomation;

	private Coroutine _waitToPlayCoroutine;

	private Transform _defaultParent;

	public void Initialize(Transform defaultParent) {
		_defaultParent = defaultParent;
		Setup();
		UserData.current.onContentChanged += OnContentChangedHandler;
		EventService.main.onEventLoadRequested += OnEventLoadRequestedHandler;
		EventService.main.onEventUnloadRequested += OnEventUnloadRequestedHandler;
	}

	private void OnEventLoadRequestedHandler() {
		try {
			StopAutomationAnimation();
		}
		catch (Exception exception) {
			Debug.LogWarning("CoryManager.OnEventLoadRequestedHandler:\n" + exception);
		}
	}

	private void OnEventUnloadRequestedHandler() {
		try {
			StopAutomationAnimation();
		}
		catch (Exception exception) {
			Debug.LogWarning("CoryManager.OnEventUnloadRequestedHandler:\n" + exception);
		}
	}

	private void OnContentChangedHandler(UserData.Content newContent,UserData.Content oldContent) {
		try {
			Setup();
		}
		catch (Exception exception) {
			Debug.LogWarning("CoryManager.OnContentChangedHandler:\n"+exception);
		}
	}

	void Setup() {
		UpdateAutomatedBusinessList();
	}

	void UpdateAutomatedBusinessList() {
		List<ActiveBusinessData> activeBusinesses = SeasonService.instance.currentSeasonData.activeBusinesses;
		// Rebuilding restarts the visit cycle, because FindNextValidIndex begins after _index.
		_index = 0;
		_automatedBusinesses = new BusinessData[activeBusinesses.Count];
		
		for (int i = 0; i < activeBusinesses.Count; i++) {
			BusinessData data = activeBusinesses[i].businessData;
						
			if (data != null) {
				Business businessUpgradeable = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, data);	
						
				if (businessUpgradeable != null) {
					if (businessUpgradeable.hasAutoCollect) {
						_automatedBusinesses[i] = data;
						// This only clears the flag. It never sets it back to true, so a rebuild
						// with no automation keeps the old value.
						_firstAutomation = false;
					}
				}
				else {
					Debug.LogWarning(GetType() + ".Setup: failed to retrieve business from business data.");
				}
			}
			else {
				Debug.LogWarning(GetType() + ".Setup: failed to retrieve business data from active business data.");
			}
		}
	}
	
	public int NumberOfAutomatedBusinesses() {
		int count = 0;
		if (_automatedBusinesses != null) {
			for (int i = 0; i < _automatedBusinesses.Length; i++) {
				if (_automatedBusinesses[i] != null) {
					count++;
				}
			}
		}
		
		return count;
	}
	
	public List<Business> GetAutomatedBusinesses() {
		List<Business> businesses = new List<Business>();
		
		if (_automatedBusinesses != null) {
			for (int i = 0; i < _automatedBusinesses.Length; i++) {
				if (_automatedBusinesses[i] != null) {
					businesses.Add(UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, _automatedBusinesses[i]));
				}
			}
		}
		return businesses;
	}
	
	public void HandleNewSeason() {
		List<ActiveBusinessData> activeBusinesses = SeasonService.instance.currentSeasonData.activeBusinesses;
		_automatedBusinesses = new BusinessData[activeBusinesses.Count];
		UpdateAutomatedBusinessList();

		// An empty list keeps the loop idle until AddToAutomatedBusinesses sees the first
		// automation.
		if (NumberOfAutomatedBusinesses() <= 0) {
			_firstAutomation = true;
		} else {
			_firstAutomation = false;
		}
		ScreenManager.instance.mapScreen.RefreshMainPanelCory(false);
	}

	public void AddToAutomatedBusinesses(BusinessData businessData) {
		List<ActiveBusinessData> activeBusinesses = SeasonService.instance.currentSeasonData.activeBusinesses;
		// The count is taken before the slot is filled, so parentCory is true only when this is
		// the first automated business.
		int numAutomatedBusinesses = NumberOfAutomatedBusinesses();
		bool parentCory = false;
		// Requires businessData to be in activeBusinesses and the array to be sized to that list;
		// otherwise index is -1.
		int index = activeBusinesses.FindIndex(delegate(ActiveBusinessData business) {
			return business.businessData == businessData;
		});
		_automatedBusinesses[index] = businessData;
		
		if (_firstAutomation) {
			_firstAutomation = false;
			StartAutomationAnimation();
		}
		
		if (numAutomatedBusinesses == 0) {
			parentCory = true;
		}

		ScreenManager.instance.mapScreen.RefreshMainPanelCory(parentCory);
	}
	
	public void ResetOnAscension() {
		// With the array null, NumberOfAutomatedBusinesses returns 0 and IsAnimatingOnBusiness
		// returns false until the list is rebuilt.
		_automatedBusinesses = null;
		_index = 0;
		_firstAutomation = true;
		transform.SetParent(ScreenManager.instance.mapScreen.transform, false);
		ScreenManager.instance.mapScreen.RefreshMainPanelCory(false);
	}

	public void Reparent(Transform newParent) {
		transform.SetParent(newParent, true);
	}

	public void MoveTo(Transform newParent) {
		// The world position is set first; Reparent keeps world position, so Cory ends exactly on
		// the new parent.
		transform.position = newParent.position;
		Reparent(newParent);

		//Ensures Cory is at the correct scale.
		this.transform.localScale = Vector3.one;
	}

	public void PlayAnimation(Animation animation){
		if (_animator != null) {
			string animationName = animation.ToString();
			_animator.SetTrigger(animationName);
		}
		else {
			Debug.LogWarning("Animator not set", gameObject);
		}
	}

	public void StartAutomationAnimation() {
		// Any pending wait is cancelled first, so at most one WaitToPlayNext is running.
		if (_waitToPlayCoroutine != null) {
			StopCoroutine(_waitToPlayCoroutine);
			_waitToPlayCoroutine = null;
		}
	
		_waitToPlayCoroutine = StartCoroutine(WaitToPlayNext());
	}

	public void StopAutomationAnimation() {
		if (_waitToPlayCoroutine != null) {
			StopCoroutine(_waitToPlayCoroutine);
			_waitToPlayCoroutine = null;
		}

	 ScreenManager.instance.mapScreen.StopCoryAnimation();
	}

	public bool IsAnimatingOnBusiness (BusinessData businessData) {
		return _automatedBusinesses != null && _index >= 0 && _index < _automatedBusinesses.Length && 
		       _automatedBusinesses[_index] == businessData;
	}
	
	IEnumerator WaitToPlayNext() {
		// The delay is chosen by business count and capped at the last timing. For example, with 3
		// timings and 5 businesses, Min(2, 4) gives _timingArray[2].
		int cappedTimingIndex = System.Math.Min(_timingArray.Length-1, SeasonService.instance.currentSeasonData.activeBusinesses.Count-1);

		yield return new WaitForSeconds(_timingArray[cappedTimingIndex]);
		
		PlayNext();
	}
	
	private void PlayNext() {
		if (_firstAutomation || !ScreenManager.instance.mapScreen.isActiveAndEnabled) {
			return;
		}
		
		// While any map sequence or dialog is active, the step is skipped and retried after
		// another delay instead of being dropped.
		if (ScreenManager.instance.inCharacterRevealSequence || ScreenManager.instance.inCharacterPlotPoint || ScreenManager.instance.inOffSeasonDialog || ScreenManager.instance.mapScreen.characterSparkleActive ||
		    ScreenManager.instance.mapScreen.BusinessSparkleSequenceActive()) {
			StartAutomationAnimation();
			return;
		}
		int nextIndex = FindNextValidIndex();
		if (nextIndex != -1) {
			if (ScreenManager.instance.mapScreen.coryAnimationReady && _automatedBusinesses[nextIndex] != null) {
				_index = nextIndex;
				StartCoroutine(ScreenManager.instance.mapScreen.SetAndPlayCoryAnimation(_automatedBusinesses[_index]));
			}
			else {
				StartAutomationAnimation();
			}
		}
		else {
			StartAutomationAnimation();
		}
	}
	
	private int FindNextValidIndex() {
		// The search starts one past the current business and wraps around. For example, with
		// length 4 and _index 3, it starts at 0.
		int index = (_index + 1) % _automatedBusinesses.Length;
		int counter = 0;
		
		for (int i = 0; i < _automatedBusinesses.Length; i++) {
			if (_automatedBusinesses[index] != null) {
				// A business with a camera crew assigned is skipped, the same as an empty slot.
				bool isEmployeeOrBoostersActive = ScreenManager.instance.mapScreen.GetMapPanelItem(_automatedBusinesses[index]).IsCameraCrewAssigned();
				if (!isEmployeeOrBoostersActive) {
					break;
				}
			}
			counter++;
			index = (index + 1)%_automatedBusinesses.Length;
		}
		
		// counter reaches the length only when every slot was skipped. For example, with 4 slots
		// that are all null or crewed, it returns -1.
		if (counter == _automatedBusinesses.Length) {
			return -1;
		}
		
		return index;
	}

	public void LeaveGameObject(GameObject potentialParent) {
		if (potentialParent != null) {
			// Cory is sent back to the default parent if he is anywhere under the given object,
			// including inactive children.
			bool containsCory = (potentialParent.GetComponentsInChildren<CoryManager>(true).Length > 0);
			if (containsCory) {
				MoveTo(_defaultParent);
				Debug.LogWarning("Emergency reparent Cory from " + potentialParent.name + "to his default position");
			}
		}
	}

	private void OnDestroy() {
		Debug.LogWarning("[CoryManager] :: Cory was destroyed by something.");
	}
}
