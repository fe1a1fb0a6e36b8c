/*
 * Holds display data for one leaderboard row. It pairs the entry with its leaderboard type,
 * content mode, active-player flag and reward tier, and exposes rank and player through the entry.
 * All fields are filled at once by SetData; the getters assume SetData has run with an entry.
 */
using UnityEngine;

public class LeaderboardEntryRenderData
{
    #region Private Members
    private LeaderboardType _leaderboardType;
    private bool _isActivePlayer;
    private UserData.Content _contentMode;
    private LeaderboardEntry _entry;
    private ActiveRewardTier _activeRewardTier;

    #endregion

    #region Getters - Setters
    public LeaderboardEntry entry { get { return _entry; } }
    public int rank { get { return _entry.rank; } }
    public LeaderboardType leaderboardType { get { return _leaderboardType ; } }
    public bool isActivePlayer { get { return _isActivePlayer ; } }
    public UserData.Content contentMode { get { return _contentMode ; } }
    public AbstractPlayer player { get { return _entry.player ; } }
    /// <summary>
    /// Reads the tier placement from the stored reward tier, which may be a default-constructed
    /// tier when no reward data existed.
    /// </summary>
    public int tierPlacement { get { return _activeRewardTier.rewardTier.tierPlacement; } }
    public bool hasRewards { get { return _activeRewardTier.hasReward ; } }
    #endregion

    public void SetData(LeaderboardType leaderboardType, bool isActivePlayer, UserData.Content contentMode, LeaderboardEntry entry, ActiveRewardTier activeRewardTier)
    {
        _leaderboardType = leaderboardType;
        _isActivePlayer = isActivePlayer;
        _contentMode = contentMode;
        _entry = entry;
        _activeRewardTier = activeRewardTier;
    }
}
