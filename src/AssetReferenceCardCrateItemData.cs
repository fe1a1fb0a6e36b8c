using SoltaVex.Services.AssetManagement;

/// <summary>
/// Serializable weak reference to a CardCrateItemData asset, in the pattern of AssetReferences.cs.
/// </summary>
[System.Serializable]
public class AssetReferenceCardCrateItemData : AssetReference<CardCrateItemData> { public AssetReferenceCardCrateItemData() : base() { } }
