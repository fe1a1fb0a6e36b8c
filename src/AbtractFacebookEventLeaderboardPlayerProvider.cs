/*
 * Filters leaderboard candidates: a player is kept only with positive lifetime cash and an event
 * summary whose event ID matches the current user's, but the active player, matched by name, is
 * kept regardless of the other checks.
 */
using System;

public abstract class AbtractFacebookEventLeaderboardPlayerProvider : AbstractLeaderboardPlayerProvider<AbstractFacebookPlayer, FacebookLeaderboardServiceError>
{

    public AbtractFacebookEventLeaderboardPlayerProvider(AbstractFacebookPlayer activePlayer) : base(activePlayer)
    {

    }

    protected override bool IsPlayerValid(AbstractFacebookPlayer player)
    {

        bool isValid = player.lifeTimeCashEarned > 0d;

        isValid &= player.eventSummaryState != null &&
                   player.eventSummaryState.eventID == UserData.current.eventSummaryState.eventID;

        isValid |= player.name.Equals(_activePlayer.name);

        return isValid;
    }
}
