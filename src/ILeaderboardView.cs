/*
 * Contract for a leaderboard view: load it, reset it, clear its caches, toggle event progress, and
 * add or remove error callbacks.
 */
using System;

public interface ILeaderboardView
{
    void AddErrorListener(Action<LeaderboardServiceError> onError);
    void RemoveErrorListener(Action<LeaderboardServiceError> onError);
    void ClearLeaderboardCaches();
    void Load();
    void Reset();
    void RefreshEventProgress(bool enabled);
    bool isLoaded { get; }
}
