/*
 * A milestone notch on a progress bar that shows a target icon and a formatted count and moves its
 * Animator between incomplete, active and complete states.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class MilestoneNotch : MonoBehaviour {
	public enum State {
		Incomplete,
		Active,
		Complete
	}

	public bool notchVisible {
		get { return _notchImage.activeSelf; }
		set { _notchImage.SetActive(value); }
	}

	/// <summary>
	/// Setting the count also refreshes the displayed text through UpdateCount.
	/// </summary>
	public double count {
		get { return _count; }
		set { UpdateCount(value); }
	}

	[SerializeField] private Image _targetIcon;
	[SerializeField] private GameObject _notchImage;
	[SerializeField] [FormerlySerializedAs("_targetCount")] private TextMeshProUGUI _targetCountDisplay;
	[SerializeField] private Animator _animator;

	private double _count;

	// Creates the notch with relevant values
	public void Setup(Sprite sprite, double count) {
		_targetCountDisplay.color = DataManager.instance.eventData.themeSettings.goalTargetTextColor;

		_targetIcon.sprite = sprite;
		UpdateCount(count);
	}

	// Changes state to incomplete, active, or complete
	public void SetState(State state, bool skipTransitions = false) {
		// A normal change to the state already shown does nothing, so the Update trigger does not
		// replay.
		if (!skipTransitions && _animator.GetInteger("State") == (int)state) {
			return;
		}

		_animator.SetInteger("State", (int)state);
		_animator.SetTrigger("Update");

		// Three large Update steps push the animator through its transitions at once, so the notch
		// appears already in its final state.
		if (skipTransitions) {
			_animator.Update(100);
			_animator.Update(100);
			_animator.Update(100);
		}
	}

	void UpdateCount(double count) {
		_targetCountDisplay.text = FormattingUtilities.GetFormattedNumber(count, true, true, 0, true, false);
		_count = count;
	}
}
