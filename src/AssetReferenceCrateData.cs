using SoltaVex.Services.AssetManagement;

/// <summary>
/// Serializable weak reference to a CrateData asset, in the pattern of AssetReferences.cs.
/// </summary>
[System.Serializable]
public class AssetReferenceCrateData : AssetReference<CrateData> { public AssetReferenceCrateData() : base() { } }
