/*
 * Tutorial pointer kept in the shared PlotPointDialog.floatingFinger slot. Setup places it in a
 * container at a local position, fires a tap or swipe animator trigger and turns on its canvas's
 * sorting override. When a dim overlay exists, the pointer moves to the HUD effects container, and
 * a coroutine keeps it at a fixed offset from the container every frame.
 */
using UnityEngine;
using System.Collections;

public class FloatingFinger : MonoBehaviour
{
	Coroutine _trackParentContainerSequence;
	Transform _parentContainer;

	public static FloatingFinger GetOrCreateFloatingFinger()
	{
		if ( PlotPointDialog.floatingFinger == null ) {
			var _floatingFingerPrefab = DataManager.instance.coreConfigurationData.floatingFingerAssetReference.asset;
			GameObject go = Instantiate ( _floatingFingerPrefab, new Vector2 ( 0f, 0f ), Quaternion.identity );
			PlotPointDialog.floatingFinger = go;
		}

		return PlotPointDialog.floatingFinger.GetComponent<FloatingFinger> ();
	}

	public void Setup ( Transform parentContainer, Vector3 localPosition, FloatingFingerState fingerState, bool flip )
	{
		if ( _trackParentContainerSequence != null ) {
			StopCoroutine ( _trackParentContainerSequence );
			_trackParentContainerSequence = null;
		}

		_parentContainer = parentContainer;
		transform.SetParent ( _parentContainer, false );
		transform.localPosition = localPosition;

		// Flipping negates the current x scale, so two Setup calls with flip true leave the finger
		// unflipped.
		if ( flip ) {
			Vector3 scale = transform.localScale;
			scale.x *= -1f;
			transform.localScale = scale;
		}

		if ( PlotPointDialog.dimScreen != null ) {
			// worldPositionStays true keeps the spot just set, and the tracking coroutine then
			// holds that offset while the container moves.
			transform.SetParent ( HudManager.instance.effectsContainer, true );

			TrackParentContainer ();
		}

		Animator animator = gameObject.GetComponentInChildren<Animator> ();
		if ( animator != null ) {
			switch ( fingerState ) {
			case FloatingFingerState.NormalTap:
				animator.SetTrigger ( "Normal Tap" );
				break;
			case FloatingFingerState.FastTap:
				animator.SetTrigger ( "Fast Tap" );
				break;
			case FloatingFingerState.Swipe:
				animator.SetTrigger ( "Swipe" );
				break;
			default:
				break;
			}
		}

		Canvas canvas = gameObject.GetComponent<Canvas> ();
		if ( canvas != null ) {
			canvas.overrideSorting = true;
		}
	}

	void OnDestroy()
	{
		if ( _trackParentContainerSequence != null ) {
			StopCoroutine ( _trackParentContainerSequence );
			_trackParentContainerSequence = null;
		}
		_parentContainer = null;
	}

	void TrackParentContainer()
	{
		_trackParentContainerSequence = StartCoroutine ( TrackParentContainerSequence () );
	}

	IEnumerator TrackParentContainerSequence()
	{
		// The offset is captured when the coroutine starts, right after reparenting; the loop runs
		// until Setup or OnDestroy stops it.
		Vector3 diff = transform.position - _parentContainer.position;
		while ( true ) {
			transform.position = _parentContainer.position + diff;
			yield return null;
		}
	}
}
