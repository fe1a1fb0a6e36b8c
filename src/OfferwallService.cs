/*
 * Connects the game to the IronSource offerwall. Once the game controller, user and store uid are
 * available, it attaches handlers to the IronSource offerwall events and starts polling for
 * credits on a fixed interval. Availability reported by IronSource gates ShowOffers, and credited
 * events turn newly earned lifetime credits into HashCoins with a reward dialog and loot
 * animation. Reset stops the polling and detaches every handler it added.
 */
using SoltaVex.Core;
using SoltaVex.GenericStore;
using GenericStore = SoltaVex.GenericStore.GenericStore;
using Debug = UnityEngine.Debug;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OfferwallService : ServiceBase, IResettable
{
    public bool offersAreAvailable
    {
        // True only after initialization has finished and IronSource has last reported the
        // offerwall as showable.
        get { return _isInitialized && _offersAreAvailable; }
    }

	public static OfferwallService instance { get { return _instance; } }

	void IResettable.Reset() 
	{
		// Stops the endless credit poll before the handlers are detached, so no further credit
		// requests are made.
		if (_pollCoroutine != null)
		{
			StopCoroutine(_pollCoroutine);
			_pollCoroutine = null;
		}

		IronSourceEvents.onOfferwallClosedEvent -= OfferwallClosedEvent;
		IronSourceEvents.onOfferwallOpenedEvent -= OfferwallOpenedEvent;
		IronSourceEvents.onOfferwallShowFailedEvent -= OfferwallShowFailedEvent;
		IronSourceEvents.onOfferwallAdCreditedEvent -= OfferwallAdCreditedEvent;
		IronSourceEvents.onGetOfferwallCreditsFailedEvent -= GetOfferwallCreditsFailedEvent;
		IronSourceEvents.onOfferwallAvailableEvent -= OfferwallAvailableEvent;

		_instance = null; 
	}

	void Awake()
	{
		_instance = this;
		_instance.RegisterForReset();

		// Client-side callbacks make IronSource deliver offerwall credits to the app through the
		// credited event handled below.
		IronSourceConfig.Instance.setClientSideCallbacks(true);
	}

    public override void Initialize ()
	{
		StartCoroutine(InitializeCoroutine());
	}

    public void ShowOffers()
    {
        if (_isInitialized && _offersAreAvailable)
            IronSource.Agent.showOfferwall();
    }

	private IEnumerator InitializeCoroutine()
	{
		//Wait until various dependencies are ready
		yield return new WaitUntil(CanInitialize);

        // Handlers are attached only after the dependency wait, and base.Initialize runs last, so
        // the service does not finish initializing until its dependencies exist.
        IronSourceEvents.onOfferwallClosedEvent += OfferwallClosedEvent;
        IronSourceEvents.onOfferwallOpenedEvent += OfferwallOpenedEvent;
        IronSourceEvents.onOfferwallShowFailedEvent += OfferwallShowFailedEvent;
        IronSourceEvents.onOfferwallAdCreditedEvent += OfferwallAdCreditedEvent;
        IronSourceEvents.onGetOfferwallCreditsFailedEvent += GetOfferwallCreditsFailedEvent;
		IronSourceEvents.onOfferwallAvailableEvent += OfferwallAvailableEvent;

        _pollCoroutine = StartCoroutine(CheckOfferWallCredits());

        base.Initialize();
	}

	private bool CanInitialize()
	{
		return (BaseGameController.instance != null) && (BaseGameController.instance.user != null) && !string.IsNullOrEmpty(GenericStore.instance.uid);
	}

    private IEnumerator CheckOfferWallCredits()
    {
        // The interval is read from configuration once, when polling starts. Each request's answer
        // arrives through the credited or credits-failed handler, and the loop ends only when
        // Reset stops the coroutine.
        WaitForSeconds interval = new WaitForSeconds(DataManager.instance.offerwallConfigurationData.creditPollIntervalSeconds);

        while(true)
        {
            IronSource.Agent.getOfferwallCredits();
            yield return interval;
        }
    }

    private void OfferwallAvailableEvent(bool canShowOfferwall)
    {
        _offersAreAvailable = canShowOfferwall;

        Debug.LogFormat("IronSource Offer Wall availability changed: {0}", _offersAreAvailable);
    }

    private void OfferwallOpenedEvent()
    {
        
    }

    private void OfferwallShowFailedEvent(IronSourceError error)
    {
        Debug.LogWarningFormat("IronSource Offer Wall failed to open: {0} - {1}", error.getErrorCode(), error.getDescription());
    }

    private void OfferwallAdCreditedEvent(Dictionary<string, object> dict)
    {
        if (dict.ContainsKey("credits"))
        {
            double creditsAvailable = 0.0f;
            // A value that fails to parse leaves the amount at zero, which blocks the grant below.
            double.TryParse(dict["credits"].ToString(), out creditsAvailable);

            double lifeTimeCreditsReceived = 0.0f;
            double.TryParse(dict["totalCredits"].ToString(), out lifeTimeCreditsReceived);
            
            // Only the growth in the lifetime total since the last claim is granted, so repeated
            // reports of the same total grant nothing. Example: claimed 50 and totalCredits 80
            // grants 30 HashCoins and stores 80 as claimed.
            if (creditsAvailable > 0.0f && lifeTimeCreditsReceived > UserData.current.totalOfferwallCreditsClaimed)
            {
                double actualCreditAmount = lifeTimeCreditsReceived - UserData.current.totalOfferwallCreditsClaimed;

                UserData.current.AddCurrency(UserData.Currency.HashCoins, actualCreditAmount, true, "Offer", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0, UserData.Content.None);
                UserData.current.totalOfferwallCreditsClaimed = lifeTimeCreditsReceived;

                // A matching negative offset is recorded under a group id and cleared only in the
                // completion callback of the loot explosion started from the dialog.
                int groupId = UserData.current.AddCurrencyOffset(UserData.Currency.HashCoins, -actualCreditAmount, -1);

                ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, dialog =>
                {

					dialog.Initialize(
						DataManager.instance.offerwallConfigurationData.creditsReceivedDialogHeader.GetLocalized(),
						DataManager.instance.offerwallConfigurationData.creditsReceivedDialogContent.FormatLocalized(actualCreditAmount),
						DataManager.instance.offerwallConfigurationData.creditsReceivedDialogButton.GetLocalized(),
						null,
						() =>
						{
                            LootExplosion.Explode(LootType.hashcoins, actualCreditAmount, new LootExplosion.SpawnParameters(dialog.transform.position, "Products"), new LootExplosion.MentorParameters(false, string.Empty, string.Empty), new LootExplosion.OffsetParameters(true, groupId),
                                null, null, () =>
                                {
                                    UserData.current.ClearCurrencyOffset(groupId);
                                });
						}, true, false);

				});
            }
        }
    }

    private void GetOfferwallCreditsFailedEvent(IronSourceError error)
    {
        Debug.LogWarningFormat("IronSource Credits failed: {0} - {1}", error.getErrorCode(), error.getDescription());
    }

    private void OfferwallClosedEvent()
    {
        // Every close of the offerwall shows the thanks dialog, whether or not credits were
        // earned.
        ScreenManager.instance.ShowDialogAsync<OfferwallThanksDialog>("OfferwallThanksDialog", true, false, dialog =>
        {
            dialog.Setup();
		});
    }

	/**
	* Fields
	*/
	private bool _offersAreAvailable = false;

	static OfferwallService _instance;
	private Coroutine _pollCoroutine;
}
