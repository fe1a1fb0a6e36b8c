/*
 * Tracks the single current promo by its reference name, together with its expiry time. A timed
 * promo expires at the current time plus its duration, while an untimed promo and a cancelled one
 * use DateTime.MinValue.
 */
using System;
using SoltaVex.GenericStore;

public class PromoState : GSObject {

    public string currentPromoReferenceName
    {
        get { return GetProperty(string.Empty, "currentPromoReferenceName"); }
        private set { SetProperty(value, "currentPromoReferenceName"); }
    }

    public DateTime promoExpirationTime
    {
        get { return GetProperty(DateTime.MinValue, "promoExpirationTime"); }
        set { SetProperty(value, "promoExpirationTime"); }
    }

    public void SetPromoData(PromoData promoData)
    {
        currentPromoReferenceName = promoData.referenceName;
        if (promoData is TimedPromoData)
        {
            // The expiry uses TimerService's clock: a now of 12:00 plus a two-hour duration gives
            // 14:00.
            promoExpirationTime = TimerService.instance.now.Add((promoData as TimedPromoData).duration);
        }
        else
        {
            promoExpirationTime = DateTime.MinValue;
        }
    }

    public void CancelPromo()
    {
        currentPromoReferenceName = string.Empty;
        promoExpirationTime = DateTime.MinValue;
    }
}
