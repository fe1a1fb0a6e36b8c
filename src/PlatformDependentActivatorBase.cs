using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Base class for behaviours activating or deactivating other components depending on the current platform.
/// </summary>
public abstract class PlatformDependentActivatorBase : MonoBehaviour
{
	private enum ActionType
	{
		Activate,
		Deactivate
	}

	private enum EditorBehaviorMode
	{
		FacebookGameroom,
		Mobile,
		Steam
	}

	[Header("General Settings")]
	[SerializeField] ActionType _action;
	[SerializeField] List<RuntimePlatform> _platforms;

	[Header("Editor Settings")]
	[SerializeField] EditorBehaviorMode _onlyRunOnBuildTarget;

	// Use this for initialization
	private void Awake()
	{
		RuntimePlatform platform = Application.platform;

		// In the editor, we want to mimic the behavior of the target build platform. This allows Editor builds to run 
		// without needing to be built for a target platform.
		if(platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor)
		{
			// In the editor only Mobile mode carries on. The other modes leave every object as
			// authored.
			if(_onlyRunOnBuildTarget != EditorBehaviorMode.Mobile)
			{
				return;
			}
		}

		// This checks the actual platform, so editor runs also need WindowsEditor or OSXEditor in
		// the list. Unlisted platforms get no action, not the opposite one.
		if(_platforms.Contains(platform))
		{
			Apply(_action == ActionType.Activate);
		}
	}

	/// <summary>
	/// Applies the desired behaviour to the members of this class.
	/// </summary>
	/// <param name="enabled">If set to <c>true</c> components will be enabled after applying. Otherwise, they will be
	/// disabled.</param>
	protected abstract void Apply(bool enabled);
}
