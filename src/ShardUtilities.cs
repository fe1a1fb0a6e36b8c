/*
 * Answers shard questions from the current user's shard collection and the game's shard data:
 * lookups by shard type, counts of held types, and which rewards the held shards can pay for. Only
 * the character-unlock reward type is handled; every other type yields no rewards and is never
 * affordable. GetAffordableShardRewards chains the data-level and reward-level affordability
 * checks.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// One reward a shard type can grant: for a character unlock, dataObject is the character data,
/// requiredAmount is the shard cost and amount is the shards held when the reward was built.
/// </summary>
public struct ShardReward
{
    public object dataObject;
    public ShardData.RewardType rewardType;
    public int requiredAmount;
    public int amount;

    public ShardReward(object dataObject, ShardData.RewardType rewardType, int requiredAmount, int amount)
    {
        this.dataObject = dataObject;
        this.rewardType = rewardType;
        this.requiredAmount = requiredAmount;
        this.amount = amount;
    }
}

public static class ShardUtilities
{
    #region Public Methods
    public static ShardData GetShardData(string shardType)
    {
        // Returns null when no shard data has a matching type.
        return DataManager.instance.allShardDatas.FirstOrDefault(x => x.GetShardType() == shardType);
    }

    public static Shard GetShard(string shardType)
    {
        Shard result = null;
        List<Shard> collection = GetShardList();
        int shardIndex = collection.FindIndex(x => x.shardType == shardType);
        // GetShard returns null when the player holds no entry for that type.
        if (shardIndex > -1)
        {
            result = collection[shardIndex];
        }
        return result;
    }

    public static int GetShardAmount(string shardType)
    {
        // A type missing from the collection counts as zero shards.
        int result = 0;
        List<Shard> collection = GetShardList();
        int shardIndex = collection.FindIndex(x => x.shardType == shardType);
        if (shardIndex > -1)
        {
            result = collection[shardIndex].amount;
        }
        return result;
    }

    public static int NonZeroDistinctCount()
    {
        int count = 0;
        List<Shard> shardsArray = GetShardList();
        foreach(Shard shard in shardsArray)
        {
            // Entries with zero or negative amounts are left out, so the result counts only the
            // shard types actually held.
            if (shard.amount > 0)
            {
                count++;
            }
        }
        return count;
    }

    public static List<ShardReward> GetShardRewards(ShardData shardData)
    {
        List<ShardReward> rewards = new();
        switch(shardData.rewardType)
        {
            case ShardData.RewardType.CharacterUnlock:
                // A character-unlock shard without unlock data yields an empty list instead of a
                // reward.
                if(shardData.characterUnlockData != null)
                {
                    object rewardObject = shardData.characterUnlockData.characterData;
                    int requiredAmount = shardData.characterUnlockData.requiredShards;
                    int amount = GetShardAmount(shardData.GetShardType());
                    ShardReward reward = new(rewardObject, shardData.rewardType, requiredAmount, amount);
                    rewards.Add(reward);
                }
                break;
        }
        return rewards;
    }

    public static List<ShardReward> GetAffordableShardRewards()
    {
        List<ShardReward> affordableShardRewards = new();
        List<Shard> shardsArray = GetShardList();
        foreach(Shard shard in shardsArray)
        {
            ShardData data = GetShardData(shard.shardType);
            // GetShardData can return null here; CanAfford then returns false and the shard is
            // skipped.
            if (CanAfford(data))
            {
                List<ShardReward> rewards = GetShardRewards(data);
                foreach (ShardReward reward in rewards)
                {
                    // The same held count is checked at both levels: with 12 shards held and 10
                    // required, both checks pass and the reward is added; with 8 held, neither
                    // passes.
                    if (CanAfford(reward))
                    {
                        affordableShardRewards.Add(reward);
                    }
                }
            }
        }
        return affordableShardRewards;
    }

    public static bool CanAfford(ShardReward shardReward)
    {
        return shardReward.amount >= shardReward.requiredAmount;
    }

    public static bool CanAfford(ShardData shardData)
    {
        bool canAfford = false;
        if (shardData != null)
        {
            switch (shardData.rewardType)
            {
                case ShardData.RewardType.CharacterUnlock:
                    string shardType = shardData.GetShardType();
                    int amount = GetShardAmount(shardType);
                    canAfford = amount >= shardData.characterUnlockData.requiredShards;
                    break;
            }
        }
        return canAfford;
    }
    #endregion


    #region Private Methods
    #region Private Methods - Data Loading
    private static List<Shard> GetShardList()
    {
        return UserData.current.shards.GetListProperty<Shard>("collection");
    }
    #endregion // Private Methods - Data Loading
    #endregion // Private Methods
}
