/*
 * HashCoin store card that sends the user to free offers instead of a paid product. While free
 * offer credits remain, tapping opens the free offers dialog. After all credits are received,
 * tapping opens the offerwall, but only when offers are available.
 */
using SoltaVex.Services.Mentor;

public class OfferwallHashCoinDisplay : StoreHashCoinDisplay
{
    #region Protected Methods

    protected override void OnSetup(HashCoinsCardData cardData)
    {
        // Shows the localized "free" label instead of a store price.
        _priceText.text = DataManager.instance.uiLocalizationSettings.free.GetLocalized();

        UpdateBuyButtonState();
    }

    #endregion

    #region Public Methods

    public override void OnCardPressed()
    {
        // If all credits are received and no offers are available, a tap does nothing.
        if (UserData.current.oneTimeOffersState.allFreeOfferCreditsReceived)
        {
            bool offerAvailable = OfferwallService.instance.offersAreAvailable;
            if (offerAvailable)
            {
                Mentor.Instance.SendEvent(new SoltaVex.Services.Mentor.ELRIRAActionEvent("offerWall", "store"));

                OfferwallService.instance.ShowOffers();
            }
        }
        else
        {
            Mentor.Instance.SendEvent(new SoltaVex.Services.Mentor.ELRIRAActionEvent("freeOffers", "store"));

            ScreenManager.instance.ShowDialogAsync<FreeOffersDialog>("FreeOffersDialog", true, false, delegate (FreeOffersDialog dialog)
            {
                dialog.Setup();
            });
        }
    }

    public override void OnScreenEnter()
    {
        UpdateBuyButtonState();
    }

    #endregion

    #region Private Methods

    private void UpdateBuyButtonState()
    {
        bool offerAvailable = OfferwallService.instance.offersAreAvailable;
        // The button looks enabled in exactly the cases where OnCardPressed does something: offers
        // are available, or free credits remain.
        if (offerAvailable || !UserData.current.oneTimeOffersState.allFreeOfferCreditsReceived)
        {
            _buyButtonImage.sprite = DataManager.instance.coreConfigurationData.buyButtonEnabledIcon.asset;
        }
        else
        {
            _buyButtonImage.sprite = DataManager.instance.coreConfigurationData.buyButtonDisabledIcon.asset;
        }
    }

    #endregion
}
