using SoltaVex.Services.AssetManagement;

/// <summary>
/// Serializable weak reference to a ActiveBusinessData asset, in the pattern of AssetReferences.cs.
/// </summary>
[System.Serializable]
public class AssetReferenceActiveBusinessData : AssetReference<ActiveBusinessData> { public AssetReferenceActiveBusinessData() : base() { } }
