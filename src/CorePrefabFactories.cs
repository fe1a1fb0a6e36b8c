/*
 * Inspector asset that holds weak references to the crate card and crate card stack prefab
 * factories. Each getter returns the referenced asset through `.asset`.
 */
using SoltaVex.Services.AssetManagement;
using UnityEngine;

[CreateAssetMenu(menuName = "Factories/CorePrefabFactories")]
public class CorePrefabFactories: ScriptableObject
{
    /// <summary>
    /// Both fields are weak references, so the factories are reached through `.asset` on read
    /// instead of being held directly by this asset.
    /// </summary>
    [Header("Prefab Factories")]
    [WeakReference]
    [SerializeField] private AssetReferenceCratePrefabFactory _crateCardFactory;
    [WeakReference]
    [SerializeField] private AssetReferenceCrateStackPrefabFactory _crateCardStackFactory;

    public CrateStackPrefabFactory crateCardStackFactory { get { return _crateCardStackFactory.asset; } }
    public CratePrefabFactory crateCardFactory { get { return _crateCardFactory.asset; } }
}
