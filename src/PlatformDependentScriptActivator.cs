/*
 * Enables or disables every listed MonoBehaviour when the base class applies its action.
 */
using UnityEngine;

public class PlatformDependentScriptActivator : PlatformDependentActivatorBase
{
	[Header("Affected Components")]
	[SerializeField] MonoBehaviour[] _scripts;

	protected override void Apply(bool enabled)
	{
		foreach(MonoBehaviour script in _scripts)
		{
			script.enabled = enabled;
		}
	}
}
