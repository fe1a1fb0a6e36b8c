/*
 * Describes a shard reward as a ScriptableObject implementing IProgressData: either a character
 * unlock reached through a shard count, or a trunk opening. Its identity string falls back to the
 * asset name, and the display name joins the item name with the localized shard currency word.
 * CanAwardCard consults the current user's permanent progress and returns false once the target
 * character is unlocked. Icons come from the art configuration held by DataManager.
 */
using System;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using UnityEngine;

/// <summary>
/// Class for handling shards as purchasable resources.
/// </summary>
[CreateAssetMenu(menuName = "Data/Shards/Shard Data")]
public partial class ShardData : ScriptableObject, IProgressData
{
    /// <summary>
    /// Unity stores enum fields by number, so these explicit values are what serialized assets
    /// hold.
    /// </summary>
    public enum RewardType
    {
        CharacterUnlock = 1,
        TrunkOpening = 2
    }

    [Serializable]
    public class CharacterUnlockData
    {
        public int requiredShards = 0;
        [WeakReference]
        public AssetReferenceCharacterData characterDataReference = null;

        public CharacterData characterData
        {
            get { return characterDataReference.asset; }
        }
    }

    #region Exposed-To-Inspector Fields

    [SerializeField, Tooltip("For backwards compatibility and crediting.\nIf left blank it uses this asset's name.")]
    private ImmutableString _shardType;
    [SerializeField]
    private CharacterUnlockData _characterUnlockData;
    [SerializeField]
    private RewardType _rewardType = RewardType.CharacterUnlock;

    #endregion Exposed-To-Inspector Fields

    #region Public Properties

    public RewardType rewardType
    {
        get { return _rewardType; }
    }

    public CharacterUnlockData characterUnlockData
    {
        get { return _characterUnlockData; }
    }

    #endregion Public Properties

    #region Public Methods

    public string GetShardType()
    {
        // For example, with _shardType left blank this returns the asset's name. GetLegacyCardType
        // returns the same value.
        return string.IsNullOrEmpty(_shardType) ? name : _shardType;
    }

    /// <summary>
    /// Returns true if this shard data card is used to unlock the specific character data card in parameters.
    /// </summary>
    public bool IsShardForCharacterUnlock(CharacterData characterData)
    {
        return rewardType == RewardType.CharacterUnlock && characterUnlockData.characterData == characterData;
    }

    /// <summary>
    /// TrunkOpening shards can always be awarded. CharacterUnlock shards can be awarded only while
    /// the character is not unlocked in permanentUserDataProgress.
    /// </summary>
    public bool CanAwardCard()
    {
        var canAwardCard = true;

        // Check to see if the card data has already been fully unlocked
        if (rewardType == RewardType.CharacterUnlock)
        {
            canAwardCard &= !UserData.current.IsUnlocked(UpgradeableType.Character, characterUnlockData.characterData, UserData.current.permanentUserDataProgress);
        }

        return canAwardCard;
    }

    public string GetDisplayName()
    {
        string itemDisplayName = GetItemDisplayName();
        string currencyShards = UILocalizationSettings.main.currencyShards;
        // Produces the item name, a space, then the localized shard word.
        return string.Format("{0} {1}", itemDisplayName, currencyShards);
    }

    public string GetItemDisplayName()
    {
        string itemDisplayName = string.Empty;

        switch (rewardType)
        {
            case RewardType.CharacterUnlock:
                itemDisplayName = characterUnlockData.characterData.GetDisplayName();
                break;
            case RewardType.TrunkOpening:
                // TrunkOpening uses the enum member's name as its text rather than a localized
                // string.
                itemDisplayName = RewardType.TrunkOpening.ToString();
                break;
        }

        return itemDisplayName;
    }

    public string GetLegacyCardType()
    {
        return GetShardType();
    }

    public Sprite GetDisplayIcon()
    {
        return DataManager.instance.coreConfigurationData.artConfigurationData.shardsIcon;
    }

    public Sprite GetMiniDisplayIcon()
    {
        return DataManager.instance.coreConfigurationData.artConfigurationData.shardsMiniIcon;
    }

    #endregion Public Methods
}
