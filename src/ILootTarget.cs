using UnityEngine;

/// <summary>
/// Where collected loot flies to: its world rect, and hooks for a spawned and a collected item.
/// </summary>
public interface ILootTarget
{
    Rect GetLootTargetWorldRect();
    void OnCollectableItemSpawned();
    void DidCollect();
}
