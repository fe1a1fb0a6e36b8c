/*
 * Presents the local user as a leaderboard player. The username comes from GlobalUserData, and
 * progress, cash rate, update time and event end come from the eventSummaryState of UserData.
 */
using System;

public class ActiveGlobalPlayer : AbstractPlayer
{
    private GlobalUserData _globalUserData;
    private UserData _userData;

    public ActiveGlobalPlayer(GlobalUserData globalUserData, UserData userData)
    {
        _globalUserData = globalUserData;
        _userData = userData;
    }

    public override string name
    {
        get { return _globalUserData.username; }
    }

    public override string displayName
    {
        get { return "Me"; }
    }

    public override double lifeTimeCashEarned
    {
        get { return _userData.eventSummaryState.progress; }
    }

    public override double cashPerSecond
    {
        get { return _userData.eventSummaryState.cashPerSecond; }
    }

    public override DateTime updated
    {
        get { return _userData.eventSummaryState.updatedAt; }
    }

    /// <summary>
    /// Reports the ad bonus end as the current UTC time and the bonus value as zero, so this player
    /// never shows an active ad bonus.
    /// </summary>
    public override DateTime adBonusEndTime
    {
        get { return DateTime.UtcNow; }
    }

    public override double adBonusValue
    {
        get { return 0; }
    }

    public override DateTime eventEndDate
    {
        get { return _userData.eventSummaryState.eventEndTime; }
    }
}
