/*
 * Leaderboard error that can also carry a leaderboard error code; when the code is set, its enum
 * name becomes the detail line in the base ToString.
 */
using System;

public class LeaderboardServiceError : AbstractServiceError
{
    public enum LeaderboardError
    {
        None = 0,
        Service
    }

    private LeaderboardError _leaderboardError;
    public LeaderboardError leaderboardError { get { return _leaderboardError; } }

    /// <summary>
    /// Only this constructor sets the code; the others leave it at None.
    /// </summary>
    public LeaderboardServiceError(LeaderboardError leaderboardError, string message) : base(message)
    {
        _leaderboardError = leaderboardError;
    }

    public LeaderboardServiceError(BackendError backendError, string message) : base(backendError, message)
    {}

    public LeaderboardServiceError(Exception exception, string message) : base(exception, message)
    {}

    public LeaderboardServiceError(string message) : base(message)
    {}


    public bool HasServiceError()
    {
        return _leaderboardError != LeaderboardError.None;
    }

    /// <summary>
    /// An empty string makes the base ToString fall back to the backend error or the exception.
    /// </summary>
    protected override string GetErrorString()
    {
        if (HasServiceError())
        {
            return _leaderboardError.ToString();
        }

        return string.Empty;
    }
}
