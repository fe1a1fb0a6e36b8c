using SoltaVex.Services.AssetManagement;

/// <summary>
/// Serializable weak reference to a CharacterData asset, in the pattern of AssetReferences.cs.
/// </summary>
[System.Serializable]
public class AssetReferenceCharacterData : AssetReference<CharacterData> { public AssetReferenceCharacterData() : base() { } }
