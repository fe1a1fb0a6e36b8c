using SoltaVex.Services.AssetManagement;

/// <summary>
/// Serializable weak reference to a CostumeData asset, in the pattern of AssetReferences.cs.
/// </summary>
[System.Serializable]
public class AssetReferenceCostumeData : AssetReference<CostumeData> { public AssetReferenceCostumeData() : base() { } }
