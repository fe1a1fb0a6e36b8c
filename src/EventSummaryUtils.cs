using System;

/// <summary>
/// Projects a player's event cash from the last snapshot of their progress. The snapshot's
/// cashPerSecond includes the ad bonus when the bonus was running at the snapshot; once the bonus
/// ends the rate drops by the bonus value.
/// </summary>
public static class EventSummaryUtils
{
    /// <summary>
    /// Cash earned by targetDate. Example: 1000 earned at 12:00 at 10/s with a x2 bonus ending at
    /// 12:01 gives, at 12:02, 1000 + 60 x 10 + 60 x 5 = 1900. A target before the snapshot gives
    /// the snapshot's cash.
    /// </summary>
    public static double CalculateCash(DateTime targetDate, DateTime updated, DateTime adBonusEndTime, double lifeTimeCashEarned, double cashPerSecond, double adBonusValue)
    {
        double totalSeconds = (targetDate - updated).TotalSeconds;
        if (totalSeconds <= 0)
        {
            return lifeTimeCashEarned;
        }

        bool bonusWasActive = adBonusValue > 0 && adBonusEndTime > updated;
        if (!bonusWasActive)
        {
            return lifeTimeCashEarned + cashPerSecond * totalSeconds;
        }

        double bonusSeconds = Math.Min(totalSeconds, (adBonusEndTime - updated).TotalSeconds);
        double secondsAfterBonus = totalSeconds - bonusSeconds;
        return lifeTimeCashEarned + cashPerSecond * bonusSeconds + (cashPerSecond / adBonusValue) * secondsAfterBonus;
    }
}
