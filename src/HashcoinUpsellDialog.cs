/*
 * Upsell dialog offering two routes to more premium currency: buying it in the store, or taking
 * free offers.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HashcoinUpsellDialog : DialogBase 
{
	#region Parameters
	[SerializeField] TextMeshProUGUI _dialogText;

	[SerializeField] TextMeshProUGUI _buyHashcoinsText;
	[SerializeField] Button _buyHashcoinsButton;

	[SerializeField] TextMeshProUGUI _freeHashcoinsText;
	[SerializeField] Button _freeHashcoinsButton;
	[SerializeField] Image _freeHashcoinsButtonImage;
	#endregion Parameters

	#region API
	public void Setup()
	{
		_dialogText.text = DataManager.instance.uiLocalizationSettings.hashcoinUpsellTitle.GetLocalized();
		_buyHashcoinsText.text = DataManager.instance.uiLocalizationSettings.hashcoinUpsellGetHashcoins.GetLocalized();
		_freeHashcoinsText.text = DataManager.instance.uiLocalizationSettings.hashcoinUpsellFreeHashcoins.GetLocalized();

		var hasOffersAvailable = OfferwallService.instance.offersAreAvailable;

		// The free button gets the disabled icon only when nothing is left: there are no
		// offer-wall offers and every one-time credit has been received. It stays clickable either
		// way.
		if(!hasOffersAvailable && UserData.current.oneTimeOffersState.allFreeOfferCreditsReceived)
		{
			_freeHashcoinsButtonImage.sprite = DataManager.instance.coreConfigurationData.buyButtonDisabledIcon.asset;
		}
	}

	public void OnBuyHashcoinsButtonPressed()
	{
		// The store is shown before scrolling, so the scroll coroutine runs on the active store
		// screen; then this dialog closes.
		ScreenManager.instance.ShowScreen(ScreenID.Store);
		ScreenManager.instance.storeScreen.StartScrollToHashCoinsCoroutine();
		Close();
	}

	public void OnFreeHashcoinsButtonPressed()
	{
		// Once all one-time credits are claimed, the offer wall is the only free source, and the
		// press does nothing if it has no offers. Otherwise the free-offers dialog opens.
		if(UserData.current.oneTimeOffersState.allFreeOfferCreditsReceived)
		{
			var hasOffersAvailable = OfferwallService.instance.offersAreAvailable;
			if(hasOffersAvailable)
			{
				OfferwallService.instance.ShowOffers();
			}
		}
		else
		{
			ScreenManager.instance.ShowDialogAsync<FreeOffersDialog>("FreeOffersDialog", true, false, (dialog) =>
			{
				dialog.Setup();
			});
		}
	}
	#endregion API
}
