using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The event leaderboard reward tiers, best first. In a bucket the tiers take consecutive ranks
/// from rank 1 down; ranks past the last tier get nothing.
/// </summary>
[CreateAssetMenu(menuName = "Events/Rewards Tiers Data")]
public class RewardsTiersData : ScriptableObject
{
    [SerializeField]
    private List<RewardTier> _rewardTiers = new List<RewardTier>();

    /// <summary>
    /// Example: tiers of 1, 1, 3 ranks and 10% in a bucket of 50 give ranks 1, 2, 3-5 and 6-10.
    /// </summary>
    public IEnumerable<ActiveRewardTier> GetActiveRewardTiers(int totalBucketSize)
    {
        int nextPlacement = 1;
        foreach (RewardTier rewardTier in _rewardTiers)
        {
            if (nextPlacement > totalBucketSize)
            {
                yield break;
            }

            int bottom = Mathf.Min(nextPlacement + rewardTier.GetPlacementCount(totalBucketSize) - 1, totalBucketSize);
            yield return new ActiveRewardTier(rewardTier, nextPlacement, bottom);
            nextPlacement = bottom + 1;
        }
    }

    /// <summary>
    /// The tier holding the rank among numberOfRankedEntries ranked players. An unranked player
    /// (rank -1) or a rank past the tiers gets the default, rewardless tier.
    /// </summary>
    public ActiveRewardTier GetReward(int numberOfRankedEntries, int rank)
    {
        foreach (ActiveRewardTier activeRewardTier in GetActiveRewardTiers(numberOfRankedEntries))
        {
            if (activeRewardTier.DoesContainsPlacement(rank))
            {
                return activeRewardTier;
            }
        }
        return default(ActiveRewardTier);
    }

    public bool HasRewards()
    {
        foreach (RewardTier rewardTier in _rewardTiers)
        {
            if (rewardTier.hasReward)
            {
                return true;
            }
        }
        return false;
    }

    public void GenerateRewardQuantities()
    {
        foreach (RewardTier rewardTier in _rewardTiers)
        {
            rewardTier.rewardTier.GenerateRewardQuantities();
        }
    }

    /// <summary>
    /// The rewards of the best tier that has any, shown when the event starts.
    /// </summary>
    public IEnumerable<CrateItemDataBase> GetFeaturedRewards()
    {
        foreach (RewardTier rewardTier in _rewardTiers)
        {
            if (rewardTier.hasReward)
            {
                return rewardTier.rewardTier.GetRewards();
            }
        }
        return new List<CrateItemDataBase>();
    }
}
