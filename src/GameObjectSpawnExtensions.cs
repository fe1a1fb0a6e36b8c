using UnityEngine;

public static class GameObjectSpawnExtensions
{
	/// <summary>
	/// A new instance of the prefab under parent, placed at position (world space).
	/// </summary>
	public static GameObject Spawn(this GameObject prefab, Transform parent, Vector3 position, bool worldPositionStays)
	{
		GameObject instance = Object.Instantiate(prefab, parent, worldPositionStays);
		instance.transform.position = position;
		return instance;
	}
}
