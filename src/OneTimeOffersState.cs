/*
 * Holds one stored flag per free-credit offer (three social follows and an email signup), each
 * false until set, and derives whether all of them have been claimed.
 */
using SoltaVex.GenericStore;

public class OneTimeOffersState : GSObject {

    public bool facebookLikeCreditReceived
    {
        get { return GetProperty(false, "facebookLikeCreditReceived"); }
        set { SetProperty(value, "facebookLikeCreditReceived"); }
    }

    public bool twitterCreditReceived
    {
        get { return GetProperty(false, "twitterCreditReceived"); }
        set { SetProperty(value, "twitterCreditReceived"); }
    }

    public bool instagramCreditReceived
    {
        get { return GetProperty(false, "instagramCreditReceived"); }
        set { SetProperty(value, "instagramCreditReceived"); }
    }

    public bool emailSignupCreditReceived
    {
        get { return GetProperty(false, "emailSignupCreditReceived"); }
        set { SetProperty(value, "emailSignupCreditReceived"); }
    }

    public bool allFreeOfferCreditsReceived
    {
        // True only when all four flags are set; a single unset flag, such as email signup, makes
        // it false.
        get { return facebookLikeCreditReceived 
                            && twitterCreditReceived 
                            && instagramCreditReceived 
                            && emailSignupCreditReceived; }
    }
}
