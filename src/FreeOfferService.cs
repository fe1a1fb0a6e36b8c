/*
 * Grants one-time currency rewards for visiting social pages, and also starts email signup and the
 * offer wall. A Fetch method records which link was opened and then opens its URL. When the app
 * later resumes, OnApplicationPause pays the configured amount for that link, sets its one-time
 * flag, shows a success dialog and clears the pending link. EmailSignup opens a signup page
 * carrying an encrypted payload built from the store uid, and onRefresh fires on every resume.
 */
using System;
using SoltaVex.GenericStore;
using SoltaVex.Services.Localization;
using SoltaVex.Services.Mentor;
using SoltaVex.Services.PlayerID;
using UnityEngine;

public class FreeOfferService : ServiceBase
{
    private static FreeOfferService _instance;

    /// <summary>
    /// The link opened most recently and not yet credited; None means nothing is pending. Calling
    /// FetchFacebookCredit and then FetchTwitterCredit before returning to the app leaves only
    /// twitter pending.
    /// </summary>
    private InstantCreditLinkType _instantCreditLinkType;

    public event Action onRefresh;

    public static FreeOfferService instance
    {
        get { return _instance; }
    }

    public void Setup()
    {
        _instantCreditLinkType = InstantCreditLinkType.None;
    }

    private void Awake()
    {
        _instance = this;
    }

    public void OnApplicationPause(bool pause)
    {
        // Only resuming does anything here; pausing is ignored.
        if (!pause)
        {
            if (_instantCreditLinkType != InstantCreditLinkType.None)
            {
                // Stays 0 only if no branch below matches, which cannot happen because the enum's
                // only other members are the three link types.
                double creditValue = 0;
                if (_instantCreditLinkType == InstantCreditLinkType.facebook)
                {
                    creditValue = DataManager.instance.storeConfigurationData.freeOfferFacebookLikeAmount;
                    UserData.current.oneTimeOffersState.facebookLikeCreditReceived = true;
                }
                else if (_instantCreditLinkType == InstantCreditLinkType.twitter)
                {
                    creditValue = DataManager.instance.storeConfigurationData.freeOfferTwitterAmount;
                    UserData.current.oneTimeOffersState.twitterCreditReceived = true;
                }
                else if (_instantCreditLinkType == InstantCreditLinkType.instagram)
                {
                    creditValue = DataManager.instance.storeConfigurationData.freeOfferInstagramAmount;
                    UserData.current.oneTimeOffersState.instagramCreditReceived = true;
                }

                FreeOfferData currencyData = new FreeOfferData(creditValue);
                string message = string.Format(DataManager.instance.uiLocalizationSettings.freeOffersDialogCreditMessage.GetLocalized(), currencyData.rewardQuantity, currencyData.displayName);

                UserData.current.AddCurrency(
                    currencyData.rewardCurrency,
                    currencyData.rewardQuantity,
                    true,
                    "Incent",
                    _instantCreditLinkType.ToString(),
                    "Incent",
                    string.Empty,
                    (string)currencyData.displayName);

                // Records an offset of minus the reward on HashCoins under a returned group id;
                // the dialog callback below clears that group.
                int groupId = UserData.current.AddCurrencyOffset(UserData.Currency.HashCoins, -currencyData.rewardQuantity);

                ScreenManager.instance.ShowDialogAsync<PurchaseSuccessfulDialog>("PurchaseSuccessfulDialog", true, false, (PurchaseSuccessfulDialog dialog) =>
                {
                    dialog.Setup(currencyData, message, () =>
                    {
                        UserData.current.ClearCurrencyOffset(groupId);
                    });
                });

                // Clearing the pending link after crediting stops a later resume from paying the
                // reward again.
                _instantCreditLinkType = InstantCreditLinkType.None;
            }

            if (onRefresh != null)
            {
                onRefresh();
            }
        }
    }

    public void EmailSignup()
    {
        bool receivedSignupCredit = UserData.current.oneTimeOffersState.emailSignupCreditReceived;
        // Signup is refused for a player with no store uid, during backend maintenance, or after
        // the credit has already been given.
        bool isAnonymousPlayer = string.IsNullOrEmpty(GenericStore.instance.uid);
        bool isInMaintenance = BackendServiceCallManager.instance.IsInMaintenanceMode;
        if (receivedSignupCredit || isAnonymousPlayer || isInMaintenance)
        {
            return;
        }
        
        Mentor.Instance.SendEvent(new TPBActionEvent("EmailSignup", string.Empty));
        // The payload is the game tag and the uid, serialized to JSON and encrypted, then added as
        // the uh query parameter to the production or staging signup URL.
        string payload = EmailSignupPayloadData.GetPayload("tpbgame", GenericStore.instance.uid);
        if (PlatformUtility.isProd)
        {
            Application.OpenURL(DataManager.instance.coreConfigurationData.prodEmailSignupUrl + "?uh=" + payload);
        }
        else
        {
            Application.OpenURL(DataManager.instance.coreConfigurationData.stageEmailSignupUrl + "?uh=" + payload);
        }
    }

    public void FetchInstagramCredit()
    {
        // Each Fetch method refuses a link that was already credited, so the URL is not opened
        // again and nothing becomes pending.
        if (UserData.current.oneTimeOffersState.instagramCreditReceived)
        {
            return;
        }
        _instantCreditLinkType = InstantCreditLinkType.instagram;
        Application.OpenURL(DataManager.instance.coreConfigurationData.instagramUrl);
    }

    public void FetchFacebookCredit()
    {
        if (UserData.current.oneTimeOffersState.facebookLikeCreditReceived)
        {
            return;
        }
        _instantCreditLinkType = InstantCreditLinkType.facebook;
        Application.OpenURL(DataManager.instance.coreConfigurationData.facebookUrl);
    }

    public void FetchTwitterCredit()
    {
        if (UserData.current.oneTimeOffersState.twitterCreditReceived)
        {
            return;
        }
        _instantCreditLinkType = InstantCreditLinkType.twitter;
        Application.OpenURL(DataManager.instance.coreConfigurationData.twitterUrl);
    }

    public void ShowOfferWall()
    {
        if (OfferwallService.instance.offersAreAvailable)
        {
            Mentor.Instance.SendEvent(new TPBActionEvent("offerWall", "freeOfferButton"));
            OfferwallService.instance.ShowOffers();
        }
    }

    /// <summary>
    /// Card data for the success dialog: a HashCoins reward of the given amount, with no purchase
    /// currency and a price of zero.
    /// </summary>
    private class FreeOfferData : IStoreCurrencyCardData
    {
        private double _amount;

        public FreeOfferData(double amount)
        {
            _amount = amount;
        }
        
        public LocalizableString displayName
        {
            get { return DataManager.instance.uiLocalizationSettings.currencyHashCoins; }
        }

        public UserData.Currency purchaseCurrency
        {
            get { return UserData.Currency.None; }
        }

        public UserData.Currency rewardCurrency
        {
            get { return UserData.Currency.HashCoins; }
        }

        public double purchasePrice
        {
            get { return 0; }
        }

        public double rewardQuantity
        {
            get { return _amount; }
        }

        public Sprite displaySprite
        {
            get { return DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.HashCoins); }
        }

        public string storeProductName
        {
            get { return string.Empty; }
        }

        public string dataName
        {
            get { return string.Empty; }
        } 
    }

    [Serializable]
    private class EmailSignupPayloadData
    {
        private const string KEY = "EMAIL_OPTIN_KEY_PLACEHOLDER";
        /// <summary>
        /// JsonUtility serializes these private fields because they are marked SerializeField,
        /// producing JSON with game and uid keys.
        /// </summary>
        [SerializeField] private string game;
        [SerializeField] private string uid;

        public EmailSignupPayloadData(string game, string uid)
        {
            this.game = game;
            this.uid = uid;
        }

        public static string GetPayload(string game, string uid)
        {
            EmailSignupPayloadData payloadData = new EmailSignupPayloadData(game, uid);
            string payloadJson = JsonUtility.ToJson(payloadData);
            return RC4.Encrypt(KEY, payloadJson);
        }
    }
    
    /// <summary>
    /// Member names are lowercase, and their ToString text is passed to AddCurrency as a label, for
    /// example "facebook".
    /// </summary>
    private enum InstantCreditLinkType
    {
        None,
        facebook,
        twitter,
        instagram
    }
}
