/// <summary>
/// Pairs a promo's definition with its saved state: state and timestamps are read through the
/// repository on each access, and SetState writes the state and stamps the activation or generation
/// time. Timed promos measure remaining time and expiry from the activation time plus duration
/// against TimerService.utcNow; other promos report zero time left and never expire. Subclasses can
/// override the time, expiry and subtitle rules.
/// </summary>
public class Promo
{
    protected PromoData _promoData;
    private PromoStatusRepository _promoStateRepo;

    public Promo(PromoData promoData, PromoStatusRepository promoStateRepo)
    {
        _promoData = promoData;
        _promoStateRepo = promoStateRepo;
    }

    public PromoData promoData
    {
        get
        {
            return _promoData;
        }
    }

    public PromoRepoState state
    {
        get
        {
            // Read from the repository on every access, so a SetState call is seen at once.
            return _promoStateRepo.GetPromoRepoState(_promoData);
        }
    }

    public System.DateTime activated
    {
        get
        {
            return _promoStateRepo.GetPromoActivated(_promoData);
        }
    }

    public System.DateTime generated
    {
        get
        {
            return _promoStateRepo.GetPromoGenerated(_promoData);
        }
    }

    public virtual System.TimeSpan GetTimeRemaining() 
    {
        TimedPromoData promoData = (_promoData as TimedPromoData);

        if (promoData != null)
        {
            //Check from server time!
            System.DateTime nowTime = TimerService.instance.utcNow;

            System.DateTime promoExpireTime = (this.activated + promoData.duration);
            System.TimeSpan timeRemaining = promoExpireTime - nowTime;

            // Expiry is activation time plus duration: activated 10:00 with 2 hours, at 11:30 it
            // returns 30 minutes; at 12:30 the difference is negative and zero is returned.
            return (timeRemaining.TotalMilliseconds >= 0) ? timeRemaining : System.TimeSpan.Zero;
        }
        else
        {
            // Promos without a duration report no time left.
            return System.TimeSpan.Zero; 
        }
    }

    public void SetState(PromoRepoState promoState)
    {
        _promoStateRepo.UpdatePromo(_promoData, promoState);

        // Setting ACTIVATED again restamps the activation time, which moves the expiry later; NEW
        // stamps the generated time; other states only update the stored state.
        if (promoState == PromoRepoState.ACTIVATED)
        {
            _promoStateRepo.SetPromoActivated(promoData, TimerService.instance.utcNow);
        }

        if (promoState == PromoRepoState.NEW)
        {
            _promoStateRepo.SetPromoGenerated(promoData, TimerService.instance.utcNow);
        }
    }

    public virtual bool IsPromoExpired()
    {
        TimedPromoData promoData = (_promoData as TimedPromoData);

        if (promoData != null)
        {
            //Check from server time!
            System.DateTime nowTime = TimerService.instance.utcNow;
            System.DateTime promoExpireTime = (this.activated + promoData.duration);

            // Strictly later: at the exact expiry moment the promo is not yet expired, though
            // GetTimeRemaining already returns zero.
            return (nowTime > promoExpireTime);
        }

        return false;
    }

    public virtual string GetSubtitle()
    {
        // The subtitle is returned only when displaySubititle is set; otherwise an empty string.
        return (_promoData.displaySubititle) ? _promoData.subtitle : string.Empty;
    }
}
