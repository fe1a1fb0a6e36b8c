/*
 * Moves a transform under a new parent and returns it to its old place later. Transfer adds a
 * helper component to the new parent, records the old parent and sibling index, and reparents
 * while keeping local values. A static map holds the latest helper for each target. When a helper
 * is destroyed along with its parent, it either restores the target or hands its saved place to
 * the newer helper that owns the target.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

public class ParentTransferHelper : MonoBehaviour
{
	private Transform _target;
	private Transform _oldParent;
	private Transform _reparentedTo;
	private int _oldSiblingIndex;

	private static Dictionary<Transform, ParentTransferHelper> _ownership;

	public Transform target
	{
		get { return _target; }
	}

	public static ParentTransferHelper Transfer(Transform target, Transform newParent)
	{
		var helper = newParent.gameObject.AddComponent<ParentTransferHelper>();
		helper._target = target;
		helper._oldParent = target.parent;
		helper._oldSiblingIndex = target.GetSiblingIndex();
		target.SetParent(newParent, false);
		helper._reparentedTo = newParent;

		_ownership = _ownership ?? new Dictionary<Transform, ParentTransferHelper>();
		_ownership[target] = helper;

		return helper;
	}

	private void OnDestroy()
	{
		// The Equals(null) check also rejects an old parent that Unity has already destroyed.
		// Example of the else branch: A moves to B under helper h1, then to C under h2. Destroying
		// h1 gives h2 parent A, so destroying h2 later returns the target to A.
		if (_ownership[target] == this && _oldParent != null && !_oldParent.Equals(null))
		{
			_target.SetParent(_oldParent, false);
			_target.SetSiblingIndex(_oldSiblingIndex);
			_ownership[target] = null;
		}
		else if (_ownership[target] != this && _ownership[target] != null && _ownership[target]._oldParent == _reparentedTo)
		{
			_ownership[target]._oldParent = _oldParent;
			_ownership[target]._oldSiblingIndex = _oldSiblingIndex;
		}
	}
}
