/*
 * Represents the local user on the Facebook results leaderboard by combining two sources. The
 * profile, season index and event summary come from the ActiveFacebookPlayer. Name, earnings, cash
 * rate, update time, ad bonus and event end come from the GlobalResultPlayer, and the display name
 * is fixed to "Me".
 */
using System;

public class FacebookResultPlayer : AbstractFacebookPlayer
{
    private GlobalResultPlayer _activeGlobalPlayer;
    private ActiveFacebookPlayer _activeFacebookPlayer;

    /// <summary>
    /// The base constructor reads the Facebook player's profile data, so activeFacebookPlayer must
    /// not be null.
    /// </summary>
    public FacebookResultPlayer(GlobalResultPlayer activeGlobalPlayer, ActiveFacebookPlayer activeFacebookPlayer) : base(activeFacebookPlayer.profileData)
    {
        _activeGlobalPlayer = activeGlobalPlayer;
        _activeFacebookPlayer = activeFacebookPlayer;
    }

    public override int seasonIndex
    {
        get { return _activeFacebookPlayer.seasonIndex; }
    }

    public override EventSummaryState eventSummaryState
    {
        get { return _activeFacebookPlayer.eventSummaryState; }
    }

    public override string name
    {
        get { return _activeGlobalPlayer.name; }
    }

    public override string displayName
    {
        get { return "Me"; }
    }

    public override double lifeTimeCashEarned
    {
        get { return _activeGlobalPlayer.lifeTimeCashEarned; }
    }

    public override double cashPerSecond
    {
        get { return _activeGlobalPlayer.cashPerSecond; }
    }

    public override DateTime updated
    {
        get { return _activeGlobalPlayer.updated; }
    }

    public override DateTime adBonusEndTime
    {
        get { return _activeGlobalPlayer.adBonusEndTime; }
    }

    public override double adBonusValue
    {
        get { return _activeGlobalPlayer.adBonusValue; }
    }

    public override DateTime eventEndDate
    {
        get { return _activeGlobalPlayer.eventEndDate; }
    }
}
