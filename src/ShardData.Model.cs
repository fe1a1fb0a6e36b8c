using UnityEngine;

/// <summary>
/// Affordability, the reward icon and the rest of IProgressData for shards. A character shard
/// counts as unlocked once its character is, and can unlock while its character can.
/// </summary>
public partial class ShardData
{
    public bool CanAfford()
    {
        return ShardUtilities.CanAfford(this);
    }

    /// <summary>
    /// The head of the character the shards unlock, or the trunk icon for trunk shards.
    /// </summary>
    public Sprite GetRewardIcon()
    {
        if (rewardType == RewardType.CharacterUnlock)
        {
            return characterUnlockData.characterData.GetDisplayIcon();
        }
        return DataManager.instance.coreConfigurationData.timedTrunkIcon.asset;
    }

    public bool CanUnlock()
    {
        return rewardType == RewardType.CharacterUnlock && characterUnlockData.characterData.CanUnlock();
    }

    public bool IsUnlocked()
    {
        return rewardType != RewardType.CharacterUnlock || characterUnlockData.characterData.IsUnlocked();
    }

    public UpgradeableType GetAssociatedUpgradeableType()
    {
        return UpgradeableType.Character;
    }
}
