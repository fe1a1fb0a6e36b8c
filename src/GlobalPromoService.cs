/*
 * Keeps the list of active server-driven global promos and announces every change through
 * OnGlobalPromoDataRefresh, passing the first promo and the full list. Startup waits until
 * PromoService reports that the game is fully loaded. It then subscribes to content changes and
 * PromoService refreshes, fetches once, and can start a repeating fetch timer. A fetched response
 * is validated, resolved to a GlobalPromo through PromoService.RetrievePromo, and kept only if its
 * state still allows it to be shown. Refresh removes expired, dismissed and purchased promos one
 * frame later, with at most one refresh pending at a time. Promo states are stored in the current
 * user progress's globalPromoStatus repository.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.ThirdParty.LitJson;
using UnityEngine;
using Debug = SoltaVex.Core.Debug;

public class GlobalPromoService : ServiceBase
{
    private static GlobalPromoService _instance;

    private Coroutine _globalDataChangeCoroutine;
    /// <summary>
    /// Holds at most one promo, because ProcessGlobalPromoResponse clears the list before adding,
    /// and the other paths only remove entries.
    /// </summary>
    private List<Promo> _activeGlobalPromoData = new List<Promo>();

    public static GlobalPromoService instance
    {
        get {
            return _instance;
        }
    }

    public delegate void PromoDataRefresh(Promo promo, List<Promo> allPromos);
    public event PromoDataRefresh OnGlobalPromoDataRefresh;

    private void Awake()
    {
        _instance = this;
    }

    public void Start()
    {
        StartCoroutine(StartService());
    }

    private IEnumerator StartService()
    {
        // wait till we need this service.
        yield return new WaitUntil(PromoService.instance.IsGameFullyLoaded);

        // register content change listener.
        UserData.current.onContentChanged += OnContentChangedHandler;
        // Every PromoService refresh schedules a prune of this service's list.
        PromoService.instance.OnPromoDataRefresh += OnPromoServiceRefresh;

        // set up event timer
        FetchGlobalPromo();

        GlobalPromoConfigurationData promoSettings = DataManager.instance.globalPromoConfigurationData;
        // The timer is optional and set by configuration; the one fetch above always runs.
        if(promoSettings.fetchPromosOnTimer == true)
        {
            StartCoroutine(FetchGlobalPromoTimer(promoSettings.fetchFrequencyInMinutes));
        }
    }

    private void ClearPromos()
    {
        _activeGlobalPromoData.Clear();
        if (OnGlobalPromoDataRefresh != null)
        {
            // Listeners receive null and an empty list.
            OnGlobalPromoDataRefresh(GetActiveGlobalPromo(), _activeGlobalPromoData);
        }
    }

    private void OnPromoServiceRefresh(Promo activePromo, List<Promo> activePromoList)
    {
        Refresh();
    }

    public void OnContentChangedHandler(UserData.Content newContent, UserData.Content oldContent)
    {
        bool promoServiceIsReady = PromoService.instance.IsGameFullyLoaded();
        if (promoServiceIsReady)
        {
            // Clearing first means listeners do not see the previous content's promo while the new
            // fetch is pending.
            ClearPromos();
            FetchGlobalPromo();
        }
    }

    public void OnApplicationPause(bool pauseStatus)
    {
        bool promoServiceIsReady = PromoService.instance.IsGameFullyLoaded();
        if (promoServiceIsReady)
        {
            GlobalPromoConfigurationData globalPromoData = DataManager.instance.globalPromoConfigurationData;
            if (globalPromoData != null)
            {
                bool shouldFetchPromo = globalPromoData.fetchPromosOnApplicationFocus;
                // pauseStatus is false when the app resumes, so fetching happens on regaining
                // focus and only if configured.
                bool isInFocus = !pauseStatus;
                bool canFetchPromo = isInFocus && shouldFetchPromo;
                if (canFetchPromo)
                {
                    FetchGlobalPromo();
                }
            }
        }
    }

    public void Refresh()
    {
        // only one refresh at a time
        if (_globalDataChangeCoroutine == null)
        {
            // The coroutine field also works as a busy flag. It is reset at the end of
            // RefreshGlobalPromo, so any calls made during the waiting frame are dropped.
            _globalDataChangeCoroutine = StartCoroutine(RefreshCoroutine());
        }
    }

    private IEnumerator RefreshCoroutine()
    {
        // wait one frame for things to catch up
        yield return null;
        RefreshGlobalPromo();
    }


    /// <summary>
    /// This method calls every promo in the list to see if they have expired
    /// If any of them are expired, they should be removed
    /// </summary>
    private void RefreshGlobalPromo()
    {
        // Copying the list and rebuilding it from survivors avoids changing the list while
        // iterating over it.
        Promo[] promos = _activeGlobalPromoData.ToArray();
        _activeGlobalPromoData.Clear();

        foreach (Promo promo in promos)
        {
            bool shouldRemovePromo = false;
            // Any one of the three conditions removes the promo.
            shouldRemovePromo |= promo.IsPromoExpired();
            shouldRemovePromo |= promo.state == PromoRepoState.DISMISSED;
            shouldRemovePromo |= promo.state == PromoRepoState.PURCHASED;

            if (shouldRemovePromo == false)
            {
                _activeGlobalPromoData.Add(promo);
            }
        }

        // notify listeners
        if (OnGlobalPromoDataRefresh != null)
        {
            // The busy flag is still set here, so a listener that calls Refresh from this event is
            // ignored.
            OnGlobalPromoDataRefresh(GetActiveGlobalPromo(), _activeGlobalPromoData);
        }

        // mark so that next time we can start another refresh
        _globalDataChangeCoroutine = null;
    }

    // finds active promos, decides which one to return.
    public Promo GetActiveGlobalPromo()
    {
        // The first entry is returned; since the list holds at most one promo, that is the active
        // one.
        if (_activeGlobalPromoData.Count > 0)
        {
            return _activeGlobalPromoData[0];
        }
        return null;
    }

    public void FetchGlobalPromo()
    {
        // request promo from server
        BackendServiceCallManager.instance.GetGlobalPromo(OnPromoDataRecieved, (BackendError error) =>
        {
            // A backend failure clears the promos and notifies listeners, the same as an invalid
            // response.
            ClearPromos();
            return;
        });
    }


    /// <summary>
    /// This method checks the data json from the promo server for global promo data
    /// </summary>
    private void OnPromoDataRecieved(JsonData json)
    { 
        try
        {
            JsonData mainJson = json["main"];
            JsonData eventJson = json["event"];
            // Permanent content reads the main node, and any other content mode reads the event
            // node.
            JsonData promoJson = (int)UserData.current.contentMode == (int)UserData.Content.Permanent ? mainJson : eventJson;

            // Validation only checks that the four fields are present, not their formats.
            bool isValidPromo = IsPromoResponseValid(promoJson);

            if(isValidPromo)
            {
                GlobalPromoResponse promoResponse = new GlobalPromoResponse();
                promoResponse.title = promoJson["title"].ToString();
                promoResponse.dateStart = BackendServiceCallManager.ParseServerDateUTC(promoJson["dateStart"].ToString());
                promoResponse.dateEnd = BackendServiceCallManager.ParseServerDateUTC(promoJson["dateEnd"].ToString());
                // Errors from the date or int parsing propagate unless they are one of the two
                // exception types caught below.
                promoResponse.promoId = int.Parse(promoJson["promoId"].ToString());

                ProcessGlobalPromoResponse(promoResponse);
            }
            else
            {
                ClearGlobalPromo();
            }
        }
        catch (Exception ex)
        {
            // Missing keys or null nodes are treated as "no promo". Any other exception is
            // rethrown after the catch.
            if (ex is KeyNotFoundException || ex is NullReferenceException)
            {
                ClearGlobalPromo();
                Debug.LogError(ex.Message);
            }
            else
            {
                throw;
            }
        }
    }

    private bool IsPromoResponseValid(JsonData promoJson)
    {
        bool isValid = true;

        try
        {
            // The surrounding catch turns indexing errors, such as a null or non-object promoJson,
            // into an invalid result.
            isValid &= promoJson["title"] != null;
            isValid &= promoJson["dateStart"] != null;
            isValid &= promoJson["dateEnd"] != null;
            isValid &= promoJson["promoId"] != null;
        }
        catch (Exception ex)
        {
            isValid = false;
        }

        return isValid;
    }

    private void ProcessGlobalPromoResponse(GlobalPromoResponse response)
    {
        GlobalPromoConfigurationData gloablPromoSettings = DataManager.instance.globalPromoConfigurationData;
        // Without settings the current list is kept and listeners are not notified.
        if (gloablPromoSettings == null) { Debug.LogError("No promo settings found. Cannt activate Global Promo."); return; }
        else
        {
            ProcessGlobalPromoResponse(response, gloablPromoSettings);
        }
    }

    private void ProcessGlobalPromoResponse(GlobalPromoResponse response, GlobalPromoConfigurationData promoSettings)
    {
        UserProgressData userProgressData = UserData.current.currentUserDataProgress;
        PromoStatusRepository promoStatusRepository = userProgressData.globalPromoStatus;
        PromoData promoData = promoSettings.GetPromoData(response.promoId);

        // A response from a different campaign than the stored one wipes the old promo statuses
        // before the new campaign is recorded.
        if(!userProgressData.globalPromoCampaignStatus.Matches(response))
        {
            PromoService.instance.CleanPromoRepository(promoStatusRepository);
            userProgressData.globalPromoCampaignStatus.SetSatus(response);
        }

        _activeGlobalPromoData.Clear();

        if(promoData != null)
        {
            // The factory is given to RetrievePromo to build a GlobalPromo, so the promo carries
            // this response's end date and title.
            Promo promo = PromoService.instance.RetrievePromo(promoData, promoStatusRepository, (constrctorPromoData, repository) =>
            {
                return new GlobalPromo(response, constrctorPromoData, repository); 
            });

            bool isStateDefault = promo.state.Equals(PromoRepoState.DEFAULT);
            bool isStateNew = promo.state.Equals(PromoRepoState.NEW);
            bool isStateActive = promo.state.Equals(PromoRepoState.ACTIVATED);
            bool isStateActiveAndNotExpired = isStateActive && !promo.IsPromoExpired();
            // Only DEFAULT, NEW, or ACTIVATED-and-not-expired promos are kept. Dismissed,
            // purchased and expired activated promos leave the list empty.
            bool isPotentialPromo = isStateDefault || isStateNew || isStateActiveAndNotExpired;

            if (isPotentialPromo)
            {
                if (isStateDefault)
                {
                    // While on test offer an offer never shows, causing analytics count of zero when compared to success count of 
                    // 1. Only update if default. New and Active-Not-Expired transactions will call the same analytics as timed promos
                    promo.SetState(PromoRepoState.NEW);
                }
                _activeGlobalPromoData.Add(promo);
            }
        }
        else
        {
            // The list stays empty, and listeners are still notified below with a null promo.
            Debug.LogError("Could not find promoData when attemping to activate GlobalPromo with promoId " + response.promoId);
        }

        // notify listeners
        if (OnGlobalPromoDataRefresh != null)
        {
            OnGlobalPromoDataRefresh(GetActiveGlobalPromo(), _activeGlobalPromoData);
        }
    }

    /// <summary>
    /// Resets the global promo back to factory settings such as no active promos, call OnPromoDataRefresh and so on
    /// </summary>
    private void ClearGlobalPromo()
    {
        _activeGlobalPromoData.Clear();
        if (OnGlobalPromoDataRefresh != null)
        {
            OnGlobalPromoDataRefresh(GetActiveGlobalPromo(), _activeGlobalPromoData);
        }
    }

    public void TrySetAsPurchased(PromoData promoData)
    {
        GlobalPromoConfigurationData globalPromoConfigurationData = DataManager.instance.globalPromoConfigurationData;
        if (globalPromoConfigurationData != null)
        {
            UserProgressData userProgressData = UserData.current.currentUserDataProgress;
            PromoStatusRepository promoStatusRepository = userProgressData.globalPromoStatus;
            // Only promos listed in the global configuration are marked purchased; any other promo
            // is left unchanged.
            bool success = globalPromoConfigurationData.ContainsPromo(promoData);
            if (success)
            {
                promoStatusRepository.UpdatePromo(promoData, PromoRepoState.PURCHASED);
            }
        }
    }

    /// <summary>
    /// Simulates the passage of time for for all active promo items. 
    /// All timepromos will experience negative timespan. See TimePromo.SimulateTime() for more information.
    /// </summary>
    /// <param name="timeSpan">The amount of time to simulate passing, uses TimePromo.SimulateTime().</param>
    public void SimulateTime(TimeSpan timeSpan)
    {
        PromoStatusRepository promoStatusRepository = UserData.current.currentUserDataProgress.globalPromoStatus;
        // Time is shifted in the status repository first, then Refresh prunes any promos that have
        // expired as a result on the next frame.
        promoStatusRepository.SimulateTime(timeSpan);
        Refresh();
    }

    private IEnumerator FetchGlobalPromoTimer(int fetchFrequencyInMinutes)
    {
        while (true)
        {
            // Minutes are converted to seconds, so 15 becomes a wait of 900 seconds. The loop runs
            // for as long as this component's coroutines do.
            yield return new WaitForSeconds(fetchFrequencyInMinutes * 60f);
            FetchGlobalPromo();
        }
    }
}
