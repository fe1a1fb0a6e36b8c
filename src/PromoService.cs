/*
 * Keeps the list of promos the current user should see and drives their state changes,
 * notifications and reward dialogs. RetrievePromo caches one Promo per repository and reference
 * name, so every state change made through the public methods lands on the same object that
 * RefreshCoroutine later reads. ActivatePromo, PurchasePromo, MakePromoNew and DismissPromo set a
 * state and then call Refresh, which rebuilds the active list once the store is initialized and
 * raises OnPromoDataRefresh. StartService waits for the game to load before it subscribes to
 * content changes, so content changes only trigger refreshes after that.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SoltaVex.Core;
using Debug = SoltaVex.Core.Debug;


public class PromoService : ServiceBase 
{
    /// <summary>
    /// Set in Awake, so the static accessor returns whichever PromoService awoke most recently.
    /// </summary>
    private static PromoService _instance;
    public static PromoService instance { get { return _instance; } }
    public event PromoDataRefresh OnPromoDataRefresh;
    /// <summary>
    /// Lets callers of RetrievePromo supply their own factory, which runs only when no Promo is
    /// cached yet for that repository and reference name.
    /// </summary>
    public delegate Promo PromoConstructor(PromoData promoData, PromoStatusRepository userPromoStatus); 
    public delegate void PromoDataRefresh(Promo promo, List<Promo> allPromos);
	/// <summary>
	/// Each refresh rebuilds this list, and GetAllActivePromos hands it out directly, so callers
	/// holding it see it cleared and refilled in place.
	/// </summary>
	private List<Promo> _activePromoData = new List<Promo>();

    /// <summary>
    /// Cache of Promo objects, keyed first by status repository and then by
    /// PromoData.referenceName.
    /// </summary>
    private Dictionary<PromoStatusRepository, Dictionary<string, Promo>> _promoDelegateTable = new Dictionary<PromoStatusRepository, Dictionary<string, Promo>>();
	/// <summary>
	/// Records which timed promo had notifications scheduled last, so the next schedule can cancel
	/// them first.
	/// </summary>
	private TimedPromoData _lastScheduledPromoNotification;

    /// <summary>
    /// Non-null while a refresh is waiting for the store, which lets Refresh merge repeated
    /// requests into one pass.
    /// </summary>
    private Coroutine _dataChangeCoroutine;
    
    private void Awake()
    {
        _instance = this;
    }

    public void Start()
    {
        StartCoroutine(StartService());
    }

    public void OnContentChangedHandler(UserData.Content newContent, UserData.Content oldContent)
    {
        Refresh();
    }

	public Promo GetActivePromo()
	{
		if(_activePromoData.Count > 0)
		{
			return _activePromoData[0];
		}
		return null;
	}

    public List<Promo> GetAllActivePromos()
    {
	    return _activePromoData;
    }

    /// <summary>
    /// Several state changes in the same frame start only one coroutine because later calls find a
    /// refresh already pending, as happens when ActivatePromo runs for every promo of a season.
    /// </summary>
    public void Refresh()
    {
	    if(_dataChangeCoroutine == null)
	    {
		    _dataChangeCoroutine = StartCoroutine(RefreshCoroutine());
	    }
    }

	IEnumerator RefreshCoroutine()
    {
	    yield return new WaitUntil(() => StoreService.instance.initialized);
	    // Cleared after the wait but before the rebuild, so a Refresh requested from an
	    // OnPromoDataRefresh handler starts a new pass instead of being dropped.
	    _dataChangeCoroutine = null;
	    
	    _activePromoData.Clear();
	    
	    PromoConfigurationData promoSettings = DataManager.instance.promoConfigurationData;
	    UserProgressData userProgressData = UserData.current.currentUserDataProgress;
	    PromoStatusRepository userPromoStatus = userProgressData.userPromoStatus;
	    SeasonData seasonData = SeasonService.instance.currentSeasonData;

	    // A promo enters the list when it is DEFAULT with its criteria met, already NEW, or
	    // ACTIVATED. Promos that are not SeasonalPromoData count as meeting their criteria, and
	    // any other state keeps a promo out.
	    foreach(PromoData promoData in promoSettings)
        {
            Promo promo = RetrievePromo(promoData, userPromoStatus);

            bool isCriteriaMet = true;
            SeasonalPromoData seasonalPromoData = promoData as SeasonalPromoData;
            if(seasonalPromoData != null)
            {
                isCriteriaMet = seasonalPromoData.IsCriteriaMet(userProgressData, seasonData);
            }
            bool isDefault = promo.state == PromoRepoState.DEFAULT;
            bool isNew = promo.state == PromoRepoState.NEW;
            bool isActivated = promo.state == PromoRepoState.ACTIVATED;

            bool canActivate = isCriteriaMet && isDefault;
            bool canShow = isNew;
            bool canExpire = isActivated;
            
            bool canAdd = canActivate || canShow || canExpire;
            if(canAdd)
            {
                // A qualifying DEFAULT promo becomes NEW here, so on later refreshes it qualifies
                // as NEW without its criteria being checked again.
                if(isDefault)
                {
                    promo.SetState(PromoRepoState.NEW);
                }
                _activePromoData.Add(promo);
            }
        }

        //Sort list of active promos so the most recently generated or activated comes first
        _activePromoData.Sort((x, y) => {
           // NEW promos sort by generated and all others by activated, and comparing y to x puts
           // the latest first: a NEW promo generated at 11:00 comes before one activated at 10:00.
           var activatedX = x.state == PromoRepoState.NEW ? x.generated : x.activated; 
           var activatedY = y.state == PromoRepoState.NEW ? y.generated : y.activated; 
           return DateTime.Compare(activatedY, activatedX);
        });

        // Subscribers receive the first sorted promo, or null when none qualify, along with the
        // shared list.
        if (OnPromoDataRefresh != null)
        {
            OnPromoDataRefresh(GetActivePromo(), GetAllActivePromos());
        }
    }

    /// <summary>
    /// The cached Promo objects are cleared before the repository is cleaned, so the next
    /// RetrievePromo for this repository builds new objects instead of returning old ones.
    /// </summary>
    public void CleanPromoRepository(PromoStatusRepository userPromoStatus)
    {
        Dictionary<string, Promo> innerTable = null;
        _promoDelegateTable.TryGetValue(userPromoStatus, out innerTable);
        if (innerTable != null)
        {
            innerTable.Clear();
        }
        userPromoStatus.Clean();
    }

    public Promo StandardPromoConstructor(PromoData promoData, PromoStatusRepository userPromoStatus)
    {
	    return new Promo(promoData, userPromoStatus);
    }

    public Promo RetrievePromo(PromoData promoData, PromoStatusRepository userPromoStatus)
    {
        return RetrievePromo(promoData, userPromoStatus, StandardPromoConstructor);
    }
    
    /// <summary>
    /// Creates the inner table the first time a repository is seen. The constructor runs only on a
    /// cache miss, so later calls with the same reference name return the same object even when a
    /// different constructor is passed.
    /// </summary>
    public Promo RetrievePromo(PromoData promoData, PromoStatusRepository userPromoStatus, PromoConstructor promoConstructor)
    {
        Promo promo = null;
        Dictionary<string, Promo> innerTable = null; 
        _promoDelegateTable.TryGetValue(userPromoStatus, out innerTable);
        if (innerTable == null)
        {
            innerTable = new Dictionary<string, Promo>();
            _promoDelegateTable.Add(userPromoStatus, innerTable);
        }

        innerTable.TryGetValue(promoData.referenceName, out promo);
        if (promo == null)
        {
            promo = promoConstructor(promoData, userPromoStatus);
            innerTable.Add(promoData.referenceName, promo);
        }
        return promo;
    }

	/// <summary>
	/// Returns the promo of the first SeasonalPromoData whose availableSeason equals seasonIndex,
	/// or null when none matches.
	/// </summary>
	public Promo RetrievePromo(int seasonIndex, PromoStatusRepository userPromoStatus)
	{
		PromoConfigurationData promoSettings = DataManager.instance.promoConfigurationData;
        foreach(PromoData promoData in promoSettings)
        {
            SeasonalPromoData seasonalPromoData = promoData as SeasonalPromoData;
            if(seasonalPromoData && seasonalPromoData.availableSeason == seasonIndex)
            {
                return RetrievePromo(promoData, userPromoStatus);
            }
        }
        return null;
	}
    
	public bool IsPromoActive()
	{
        return _activePromoData.Count > 0;
    }
    
    /// <summary>
    /// Like the other PromoData overloads below, this looks up the promo in the current user's
    /// repository and then delegates to the Promo overload.
    /// </summary>
    public void PurchasePromo(PromoData promoData)
	{
        UserProgressData progress = UserData.current.currentUserDataProgress;
        PromoStatusRepository userStatus = progress.userPromoStatus;
        PurchasePromo(RetrievePromo(promoData, userStatus));
	}
    
    public void PurchasePromo(Promo promo)
    {
		promo.SetState(PromoRepoState.PURCHASED);
        Refresh();
    }

    /// <summary>
    /// Activates every seasonal promo of the season, whereas RetrievePromo by season returns only
    /// the first. The Refresh calls made by each activation merge with this final one while the
    /// refresh is pending.
    /// </summary>
    public void ActivatePromo(int seasonIndex)
    {
	    PromoConfigurationData promoSettings = DataManager.instance.promoConfigurationData;
	    foreach(PromoData promoData in promoSettings)
	    {
		    SeasonalPromoData seasonalPromoData = promoData as SeasonalPromoData;
		    if(seasonalPromoData && seasonalPromoData.availableSeason == seasonIndex)
		    {
			    ActivatePromo(promoData);
		    }
	    }
	    Refresh();
    }
    
	public void ActivatePromo(PromoData promoData)
	{
        UserProgressData progress = UserData.current.currentUserDataProgress;
        PromoStatusRepository userStatus = progress.userPromoStatus;
        ActivatePromo(RetrievePromo(promoData, userStatus));
    }

    /// <summary>
    /// Ignores null. For timed promos, the new reminder and last-chance notifications replace the
    /// ones scheduled last.
    /// </summary>
    public void ActivatePromo(Promo promo)
    {
        if(promo != null)
        {
            promo.SetState(PromoRepoState.ACTIVATED);
            ScheduleNotifications(promo.promoData);
            Refresh();
        }
    }
    
    public void MakePromoNew(PromoData promoData)
    {
        UserProgressData progress = UserData.current.currentUserDataProgress;
        PromoStatusRepository userStatus = progress.userPromoStatus;
        MakePromoNew(RetrievePromo(promoData, userStatus));
    }
    
    public void MakePromoNew(Promo promo)
    {
        if (promo != null)
        {
            promo.SetState(PromoRepoState.NEW);
            Refresh();
        }
	}

    public void DismissPromo(PromoData promoData)
    {
        UserProgressData progress = UserData.current.currentUserDataProgress;
        PromoStatusRepository userStatus = progress.userPromoStatus;
        DismissPromo(RetrievePromo(promoData, userStatus));
    }
    
    public void DismissPromo(Promo promo)
    {
       if (promo != null)
       {
           promo.SetState(PromoRepoState.DISMISSED);
           Refresh();
       }
    }
    
    /// <summary>
    /// Moves every cached repository forward by timeSpan, then refreshes and reschedules
    /// notifications for the first active promo.
    /// </summary>
    public void SimulateTime(TimeSpan timeSpan)
    {
        foreach(KeyValuePair<PromoStatusRepository, Dictionary<string, Promo>> pair in _promoDelegateTable)
        {
            pair.Key.SimulateTime(timeSpan);
        }
        Refresh();

        // Update the user's notifications based on the new presumed time
        Promo promo = GetActivePromo();
        if (promo != null)
        {
            ScheduleNotifications(promo.promoData);
        }
    }

    /// <summary>
    /// Schedules only for TimedPromoData. The reminder gets duration minus reminderNotificationTime
    /// and the last-chance notification gets the full duration, both cast to whole seconds: a 48
    /// hour duration with a 6 hour reminder time gives 151200 and 172800.
    /// </summary>
    private void ScheduleNotifications(PromoData promoData)
    {
        TimedPromoData timedData = promoData as TimedPromoData;
        if (timedData != null)
        {
            // The previously scheduled promo's notifications are removed before the new ones are
            // added.
            CancelNotifications(_lastScheduledPromoNotification);
            _lastScheduledPromoNotification = timedData;

            string reminderNotificationReferenceName = timedData.reminderNotificationReferenceName;
	        string lastChanceNotificationReferenceName = timedData.lastChanceNotificationReferenceName;
	            
	        DateTime now = TimerService.instance.now;
            TimeSpan expiryTimeSpan = timedData.duration;
	        TimeSpan timeUntilRerminder = expiryTimeSpan - timedData.reminderNotificationTime;

            // Schedule a new notification based on the new presumed time
            LocalNotificationService.instance.ScheduleNotification(reminderNotificationReferenceName, (long)timeUntilRerminder.TotalSeconds);

            LocalNotificationService.instance.ScheduleNotification(lastChanceNotificationReferenceName, (long)expiryTimeSpan.TotalSeconds);
        }
    }
    
    /// <summary>
    /// Skips a null argument and empty reference names, so the first schedule cancels nothing
    /// because nothing has been recorded yet.
    /// </summary>
    private void CancelNotifications(TimedPromoData timedData)
    {
        if (timedData != null)
        {
            string reminder = timedData.reminderNotificationReferenceName;
            if (!string.IsNullOrEmpty(reminder))
            {
                LocalNotificationService.instance.CancelNotification(reminder);
            }
            string lastChance = timedData.lastChanceNotificationReferenceName;
            if (!string.IsNullOrEmpty(lastChance))
            {
                LocalNotificationService.instance.CancelNotification(lastChance);
            }
        }
    }

    /// <summary>
    /// Each null check comes before its isInitialized read, so short-circuiting never touches a
    /// missing singleton.
    /// </summary>
    public bool IsGameFullyLoaded()
    {
        return DataManager.instance != null && 
               DataManager.instance.isInitialized && 
               BaseGameController.instance != null && 
               BaseGameController.instance.isInitialized && 
               ScreenManager.instance != null &&
               ScreenManager.instance.isInitialized;
    }

    /// <summary>
    /// Waits for all three systems, then subscribes to content changes and runs the first refresh.
    /// </summary>
    IEnumerator StartService()
    {
        yield return new WaitUntil(IsGameFullyLoaded);
	    UserData.current.onContentChanged += OnContentChangedHandler;
        Refresh();
	}

    /// <summary>
    /// Does nothing for a null promo. When onDialogLoaded is given, it runs after the dialog is set
    /// up with the promo.
    /// </summary>
    public void ShowPromoDialogAsync(Action<PromoDialog> onDialogLoaded, Promo promo)
    {
        if (promo != null)
        {
            ScreenManager.instance.ShowDialogAsync<SeasonalPromoDialog>("SeasonalPromoDialog", true, false,
                (SeasonalPromoDialog dialog) =>
                {
                    dialog.Setup(promo);
                    if (onDialogLoaded != null)
                    {
                        onDialogLoaded(dialog);
                    }
                });
        }
    }

    /// <summary>
    /// Polls at the configured interval until the screen allows the promo dialog for this content
    /// mode and the crate can be given. Any other content mode finishes at once.
    /// </summary>
    public static IEnumerator WaitUntilCanShowPromo(PromoData promoData, UserData.Content contentMode)
    {
        if(contentMode == UserData.Content.Permanent)
        {
            while(!ScreenManager.instance.CanShowPermanentPromoDialog() || !promoData.crateData.CanGiveCrate())
            {
                yield return new WaitForSeconds(DataManager.instance.promoConfigurationData.canShowPromoCheckIntervalSeconds);
            }
        }
        else if(contentMode == UserData.Content.TimeLimitedEvent)
        {
            while(!ScreenManager.instance.CanShowEventPromoDialog() || !promoData.crateData.CanGiveCrate())
            {
                yield return new WaitForSeconds(DataManager.instance.promoConfigurationData.canShowPromoCheckIntervalSeconds);
            }
        }
    }

    /// <summary>
    /// Rolls the crate contents and picks the reward items from them, then passes those items to
    /// the overload that shows the dialog. When crate data is missing it logs an error and shows
    /// nothing.
    /// </summary>
    public void ShowCrateDialogAsync(PromoData promoData,
                                     string sourceForMentor,
                                     string subsourceForMentor,
                                     string itemTypeForMentor,
                                     string itemNameForMentor,
                                     Action<CrateDialog> onDialogLoaded,
                                     UserData.Content forceContentType = UserData.Content.None)
    {
        CrateData crateData = promoData.crateData;
        if (crateData == null)
        {
            Debug.LogErrorFormat("Crate data not found on promo data {0}", promoData.name);
            return;
        }

        List<CrateItemDataBase> crateContents = crateData.GetCrateContents();
        List<CrateItemDataBase> rewardItems = crateData.GetRewardItems(crateContents);
        foreach (CrateItemDataBase item in rewardItems)
        {
            var rewardQuantity = item.GetRewardItemQuantity();
        }
        ShowCrateDialogAsync(promoData,
                        rewardItems,
                        sourceForMentor, 
                        subsourceForMentor, 
                        itemTypeForMentor, 
                        itemNameForMentor, 
                        onDialogLoaded, 
                        forceContentType);
    }

    /// <summary>
    /// All the work happens inside the dialog callback: rewards are granted, the dialog is shown,
    /// and the promo is marked purchased locally and globally, so none of it happens unless the
    /// callback runs.
    /// </summary>
    public void ShowCrateDialogAsync(PromoData promoData,
                                      List<CrateItemDataBase> rewardItems,
                                      string sourceForMentor,
                                      string subSourceForMentor,
                                      string itemTypeForMentor,
                                      string itemNameForMentor, 
                                      Action<CrateDialog> onDialogLoaded, 
                                      UserData.Content forceContentType = UserData.Content.None)
    {
        if (promoData != null)
        {
            GameObject starterPackDialog = null;
            ScreenManager.instance.ShowDialogSync<CrateDialog>("StarterPackCrateDialog", false, false,
                (CrateDialog crateDialog) =>
                {
                    double cashReward = promoData.crateData.GetCrateRewardCash();
                    // Cash is added only when the reward is positive, so a crate without cash adds
                    // no currency.
                    if (cashReward > 0)
                    {
                        UserData.current.AddCurrency(UserData.Currency.Cash, cashReward, true, sourceForMentor, subSourceForMentor, itemTypeForMentor, string.Empty, itemNameForMentor, string.Empty, 0, 0, forceContentType);
                    }
                    //Give Crate Items
                    List<CrateItemDataBase> givenReward = new List<CrateItemDataBase>();
                    for (int i = 0; i < rewardItems.Count; i++)
                    {
                        CrateItemDataBase item = rewardItems[i];
                        // Null entries are skipped, and each item is granted the quantity it has
                        // already generated rather than a newly rolled one.
                        if (item != null)
                        {
                            CrateContentType crateContentType = item.GetCrateContentType();
                            double rewardQuantity = item.generatedQuantity;
                            item.RewardPlayer(rewardQuantity,
                                 sourceForMentor,
                                 subSourceForMentor,
                                 itemTypeForMentor,
                                 itemNameForMentor, 0, forceContentType);

                            givenReward.Add(item);
                        }
                    }
                    crateDialog.SetClosedCrateIconDelegate(() => { return promoData.closedCrateIcon; });
                    crateDialog.SetOpenCrateIconDelegate(() => { return promoData.openCrateIcon; });

                    crateDialog.Show(cashReward, rewardItems, promoData.crateData, 
                        sourceForMentor, 
                        subSourceForMentor, 
                        itemTypeForMentor, 
                        itemNameForMentor);
                    if(onDialogLoaded != null)
                    {
                        onDialogLoaded(crateDialog);
                    }

                    // Setting PURCHASED removes the promo from the next refreshed active list.
                    PurchasePromo(promoData);
                    GlobalPromoService.instance.TrySetAsPurchased(promoData);
                    // The crate sprite references are released when the dialog closes, not when
                    // the rewards are granted.
                    crateDialog.onClosed += (DialogBase closedDialog) =>
                        {
                            promoData.UnloadCrateSpriteReferences();
                        };
                });
        }
    }    
}
