/*
 * Adapts Facebook profile data and an event summary into the player interface that leaderboards
 * read. The name, display name, picture URL and app ID come from the profile passed to the
 * constructor. Earnings, cash rate, update time, ad bonus and event end are read from
 * eventSummaryState, which subclasses supply together with seasonIndex. When that state is null
 * the getters fall back to zero, DateTime.MinValue for updated, or a default DateTime.
 */
using System;

public abstract class AbstractFacebookPlayer : AbstractPlayer
{
    private FacebookProfileData _profileData;

    public AbstractFacebookPlayer(FacebookProfileData profileData)
    {
        _profileData = profileData;
    }

    abstract public int seasonIndex
    {
        get;
    }

    abstract public EventSummaryState eventSummaryState {
        get;
    }

    public override string name => _profileData.name;

    public override string displayName => _profileData.name;

    /// <summary>
    /// Lifetime earnings are the event summary's progress value, so a player with no event state
    /// counts as having earned nothing, which leaderboard filters treat as inactive.
    /// </summary>
    public override double lifeTimeCashEarned {
        get {
            if (eventSummaryState != null) {
                return eventSummaryState.progress;
            }

            return 0;
        }
    }

    public override double cashPerSecond {
        get {
            if (eventSummaryState != null) {
                return eventSummaryState.cashPerSecond;
            }

            return 0;
        }
    }

    public override DateTime updated {
        get {
            if (eventSummaryState != null) {
                return eventSummaryState.updatedAt;
            }

            return DateTime.MinValue;
        }
    }

    public override DateTime adBonusEndTime {
        get {
            if (eventSummaryState != null) {
                return eventSummaryState.adBonusEndTime;
            }

            return new DateTime();
        }
    }

    public override double adBonusValue {
        get {
            if (eventSummaryState != null) {
                return eventSummaryState.adBonusValue;
            }

            return 0;
        }
    }

    public override DateTime eventEndDate {
        get {
            if (eventSummaryState != null) {
                return eventSummaryState.eventEndTime;
            }

            return new DateTime();
        }
    }

    public string pictureUrl => _profileData.pictureUrl;

    public string appId => _profileData.appId;

    public FacebookProfileData profileData => _profileData;
}
