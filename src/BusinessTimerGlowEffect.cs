/*
 * Every child Animator gets a "Glow" trigger once more than two seconds have built up across
 * ShowGlow calls. ShowGlow is meant to run once per frame.
 */
using UnityEngine;

public class BusinessTimerGlowEffect : MonoBehaviour {
	float _tempTime;
	Animator[] _glowAnimators;
	float _glowEfxtimeSpan = 2.0f;
	
	void Awake() {
		_glowAnimators = GetComponentsInChildren<Animator>();
	}
	
	/// <summary>
	/// Resets child rotations so the glow pose does not persist after the object is re-enabled.
	/// </summary>
	void OnDisable() {
		foreach (Animator anim in _glowAnimators) {
			anim.gameObject.transform.localRotation = Quaternion.identity;
		}
	}
	
	public void ShowGlow() {
		_tempTime += Time.deltaTime;
		
		if (_tempTime > _glowEfxtimeSpan) {
			_tempTime = 0;
			TriggerEffect();
		}
	}
	
	void TriggerEffect() {
		foreach (Animator anim in _glowAnimators) {
			anim.SetTrigger("Glow");
		}
	}
}
