/*
 * Exposes a serialized container transform where Cory can be placed.
 */
using UnityEngine;

public class CoryPlacement : MonoBehaviour {
	[SerializeField] Transform _coryContainer;

	public Transform coryContainer {
		get { return _coryContainer; }
	}
}
