/*
 * Sets every listed GameObject active or inactive when the base class applies its action.
 */
using UnityEngine;

public class PlatformDependentObjectActivator : PlatformDependentActivatorBase
{
	[Header("Affected GameObjects")]
	[SerializeField] GameObject[] _objects;

	protected override void Apply(bool enabled)
	{
		foreach(GameObject obj in _objects)
		{
			obj.SetActive(enabled);
		}
	}
}
