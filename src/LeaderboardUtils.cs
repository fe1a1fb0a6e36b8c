/*
 * Turns leaderboard results into per-row render data. For each entry it looks up a reward tier
 * when tier data exists, builds a row, and flags it as active when the player names match. It
 * returns the list together with the active row.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardUtils
{
	public struct LeaderboardRenderData
    {
        public readonly List<LeaderboardEntryRenderData> result;
        public readonly LeaderboardEntryRenderData activeEntryRenderData;

        public LeaderboardRenderData(List<LeaderboardEntryRenderData> result, LeaderboardEntryRenderData activeEntryRenderData)
        {
            this.result = result;
            this.activeEntryRenderData = activeEntryRenderData;
        }
    }

    public static LeaderboardRenderData GenerateLeaderboardEntriesData(AbstractPlayer activePlayer,
        LeaderboardResults leaderboardResults,
        LeaderboardType leaderboardType,
        RewardsTiersData rewardsTierData,
        UserData.Content contentMode)
    {
        LeaderboardEntryRenderData activeEntry = null;
        List<LeaderboardEntryRenderData> result = new List<LeaderboardEntryRenderData>();
        // With no tier data, each row gets a default-constructed ActiveRewardTier.
        bool hasRewardsTier = rewardsTierData != null;
     
        foreach (LeaderboardEntry entry in leaderboardResults.entries)
        {
            ActiveRewardTier activeRewardTier = new ActiveRewardTier();
            if (hasRewardsTier)
            {
                // The tier depends on both the field size and the rank; for example, 50 ranked
                // entries and rank 3 give GetReward(50, 3).
                activeRewardTier = rewardsTierData.GetReward(leaderboardResults.numberOfRankedEntries, entry.rank);
            }

            LeaderboardEntryRenderData leaderboardEntryRenderData = GenerateLeaderboardEntryData(activePlayer, entry, leaderboardType, activeRewardTier, contentMode);
            // Matching is by name. If several entries share the active name, the last one wins; if
            // none match, activeEntryRenderData is null.
            bool isActiveEntry = entry.player.name == activePlayer.name;
            if (isActiveEntry)
            {
                activeEntry = leaderboardEntryRenderData;
            }
            result.Add(leaderboardEntryRenderData);
        }

        return new LeaderboardRenderData(result, activeEntry);
    }

    public static LeaderboardEntryRenderData GenerateLeaderboardEntryData(AbstractPlayer activePlayer, LeaderboardEntry entry, LeaderboardType leaderboardType, ActiveRewardTier activeRewardTier, UserData.Content contentMode)
    {
        LeaderboardType internalLeaderboardType = leaderboardType;
        bool isActiveEntry = entry.player.name == activePlayer.name;
        // Any Facebook player's row is forced to the FriendsEvent type, whatever type the caller
        // asked for.
        if(entry.player is AbstractFacebookPlayer)
        {
            internalLeaderboardType = LeaderboardType.FriendsEvent;
        }

        LeaderboardEntryRenderData leaderboardEntryRenderData = new LeaderboardEntryRenderData();
        leaderboardEntryRenderData.SetData(internalLeaderboardType, isActiveEntry, contentMode, entry, activeRewardTier);

        return leaderboardEntryRenderData;
    }
}
