using SoltaVex.Services.AssetManagement;

/// <summary>
/// Serializable weak reference to a BusinessData asset, in the pattern of AssetReferences.cs.
/// </summary>
[System.Serializable]
public class AssetReferenceBusinessData : AssetReference<BusinessData> { public AssetReferenceBusinessData() : base() { } }
