/*
 * Exposes its RectTransform's world rect as a loot target; the spawn and collect callbacks do
 * nothing. _rect is set in Awake, which must run first.
 */
using SoltaVex.Core;
using UnityEngine;

public class LootTarget : MonoBehaviour, ILootTarget {

    private RectTransform _rect = null;

    private void Awake() {
        _rect = GetComponent<RectTransform>();
    }

    public Rect GetLootTargetWorldRect() {
        return _rect.GetWorldRect();
    }

    public void OnCollectableItemSpawned() { }
    public void DidCollect() { }
}
