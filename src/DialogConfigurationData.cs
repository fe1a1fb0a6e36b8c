/*
 * Dialogs settings asset holding an array of weakly referenced dialog prefabs.
 */
using System;
using SoltaVex.Services.AssetManagement;
using UnityEngine;

[CreateAssetMenu(menuName = "Settings/Dialogs")]
public class DialogConfigurationData : ScriptableObject
{
    [WeakReference]
    [SerializeField] private AssetReferencePrefab[] _assetReferenceDialogs;

    /// <summary>
    /// Returns the serialized array itself, not a copy, so changes made by callers alter this
    /// asset's data.
    /// </summary>
    public AssetReferencePrefab[] assetReferenceDialogs { get { return _assetReferenceDialogs; } }
}
