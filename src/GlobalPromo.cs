/*
 * A Promo whose end time and subtitle come from a server-sent GlobalPromoResponse. Time checks
 * apply only when the base promo data is TimedPromoData, and they compare the response's dateEnd
 * with TimerService.utcNow. UpdateResponse lets the response be replaced after construction.
 */
using System;

public class GlobalPromo : Promo
{
    private GlobalPromoResponse _globalPromoResponse;

    public GlobalPromo(GlobalPromoResponse globalPromoResponse, PromoData promoData, PromoStatusRepository promoStateRepo) : base(promoData, promoStateRepo)
    {
        UpdateResponse(globalPromoResponse);
    }

    public void UpdateResponse(GlobalPromoResponse globalPromoResponse)
    {
        _globalPromoResponse = globalPromoResponse;
    }

    public override TimeSpan GetTimeRemaining()
    {
        TimedPromoData timedPromoData = _promoData as TimedPromoData;
        if (timedPromoData != null)
        {
            DateTime now = TimerService.instance.utcNow;
            // The end time comes from the server response, not from the timed promo data itself.
            DateTime promoExpirationTime = _globalPromoResponse.dateEnd;
            TimeSpan timeremaining = promoExpirationTime - now;
            bool promoExpired = timeremaining.TotalMilliseconds < 0;
            // Negative time is clamped to zero; for example, an end at 10:00 with now at 10:05
            // gives minus five minutes, so the result is TimeSpan.Zero.
            return (promoExpired) ? TimeSpan.Zero : timeremaining;
        }
        else
        {
            return TimeSpan.Zero;
        }
    }

    public override bool IsPromoExpired()
    {
        TimedPromoData timedPromoData = _promoData as TimedPromoData;

        bool isExpired = false;
        bool isValid = timedPromoData != null;

        // Promos in the NEW or DEFAULT state never report as expired, so only promos that have
        // moved past those states are time-checked.
        bool checkIfExpired = !(state == PromoRepoState.NEW
            || state == PromoRepoState.DEFAULT);
        checkIfExpired &= isValid;

        if (checkIfExpired)
        {
            DateTime now = TimerService.instance.utcNow;
            DateTime promoExpirationTime = _globalPromoResponse.dateEnd;
            // Uses a strict comparison, so at the exact end instant the promo is not yet expired
            // while GetTimeRemaining already returns zero.
            isExpired = now > promoExpirationTime;
        }
        return isExpired;
    }


    public override string GetSubtitle()
    {
        return _globalPromoResponse.title;
    }
}
