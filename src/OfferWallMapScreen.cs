/*
 * Controls the offer-wall entrance on the map screen. The entrance is visible only when store
 * configuration allows it and the user has reached a minimum season. It then switches between a
 * free-offers look and a timed-sale look according to dates fetched from the backend. Setup waits
 * for DataManager initialisation, reruns when the app resumes on the map, and the container is
 * hidden on every other screen. While a sale is running, Update refreshes the countdown once per
 * second and ends the sale when time runs out. Tapping the entrance opens the offer wall or the
 * free-offers dialog, depending on sale and credit state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using SoltaVex.ThirdParty.LitJson;
using SoltaVex.Services.Mentor;

public class OfferWallMapScreen : MonoBehaviour
{
    /// <summary>
    /// Cached result of the config and season check, reused on screen transitions without reading
    /// the configuration again.
    /// </summary>
    private bool _visibilityInSetting = true;
    private bool _isSalesOn = false;
    /// <summary>
    /// Setting the flag swaps the two state objects, so exactly one of the free and sale visuals is
    /// active.
    /// </summary>
    public bool IsSalesOn
    {
        get { return _isSalesOn; }
        set
        {
            _isSalesOn = value;
            if (_isSalesOn)
            {
                _freeStateObj.SetActive(false);
                _SaleStateObj.SetActive(true);
            }
            else
            {
                _freeStateObj.SetActive(true);
                _SaleStateObj.SetActive(false);
            }
        }
    }

    [SerializeField] private GameObject _freeStateObj;
    [SerializeField] private GameObject _SaleStateObj;
    [SerializeField] private TMPro.TextMeshProUGUI _timertext;
    [SerializeField] private TMPro.TextMeshProUGUI _msgtext;
    [SerializeField] private GameObject _container;

    private DateTime _startDate;
    private DateTime _endDate;
    private float _timer = 0;
    private ScreenID _currentScreenID;

    private void Start()
    {
        StartCoroutine(SetupAtStart());
        BaseGameController.instance.onApplicationPause += OnPause;
        ScreenManager.instance.onScreenTransitionFinished += OnScreenTransitionFinished;
    }

    /// <summary>
    /// Waits because Setup reads store configuration from DataManager. The screen is assumed to be
    /// the map until the first transition event arrives.
    /// </summary>
    private IEnumerator SetupAtStart()
    {
        yield return new WaitWhile(() => DataManager.instance == null || !DataManager.instance.isInitialized);
        _currentScreenID = ScreenID.Map;
        Setup(false);
    }

    /// <summary>
    /// With endOfSeason set, the check uses the next season index. For example, index 2 against a
    /// minimum of 3 fails normally but passes at season end, since 2+1=3.
    /// </summary>
    private void Setup(bool endOfSeason)
    {
        bool entranceVisible = DataManager.instance.storeConfigurationData.EntranceVisibleOnMapScreen;
        int seasonIndex = UserData.current.permanentUserDataProgress.seasonIndex;
        if (endOfSeason)
        {
            seasonIndex++;
        }

        bool seasonVisible = seasonIndex >= DataManager.instance.storeConfigurationData.minimumRequiredSeason;
        _visibilityInSetting = entranceVisible && seasonVisible;

        _container.SetActive(_visibilityInSetting);
        if (_visibilityInSetting)
        {
            UpdateSaleDataFromServer();
        }
    }

    public void CheckVisibility()
    {
        Setup(true);
    }

    /// <summary>
    /// On resume (pauseStatus false) the visibility and sale data are refreshed, but only while the
    /// map is the current screen.
    /// </summary>
    private void OnPause(bool pauseStatus)
    {
        if (!pauseStatus && _currentScreenID == ScreenID.Map)
        {
            Setup(false);
        }
    }

    /// <summary>
    /// Accumulates frame time and redraws the countdown about once per second. The counter resets
    /// to 0 instead of subtracting 1, so any leftover fraction is dropped.
    /// </summary>
    private void Update()
    {
        if (IsSalesOn)
        {
            _timer += Time.deltaTime;

            if (_timer >= 1f)
            {
                _timer = 0;

                UpdateTimerText();
            }
        }
    }

    /// <summary>
    /// Both singletons are null-checked because either may already be destroyed when this object is
    /// torn down.
    /// </summary>
    private void OnDestroy()
    {
        if (BaseGameController.instance != null)
        {
            BaseGameController.instance.onApplicationPause -= OnPause;
        }
        if (ScreenManager.instance != null)
        {
            ScreenManager.instance.onScreenTransitionFinished -= OnScreenTransitionFinished;
        }
    }
    
    // ### Handlers

    private void OnScreenTransitionFinished(ScreenID previousScreenID, ScreenID currentScreenID)
    {
        _currentScreenID = currentScreenID;
    
        if (currentScreenID == ScreenID.Map)
        {
            _container.SetActive(_visibilityInSetting);
            if (_visibilityInSetting)
            {
                UpdateSaleDataFromServer();
            }
        }
        else
        {
            _container.SetActive(false);
        }
    }

    //utilities
    private void UpdateTimerText()
    {
        TimeSpan timeRemaining = GetTimeRemaining();

        if (timeRemaining.TotalSeconds > 0)
        {
            string timeString = FormattingUtilities.GetFormattedFriendlyTimeWithSpaces(timeRemaining);
            _timertext.text = timeString;
        }
        else
        {
            IsSalesOn = false;
        }
    }

    /// <summary>
    /// Any failure returns TimeSpan.MinValue, which is not positive, so UpdateTimerText treats it
    /// as an ended sale.
    /// </summary>
    private TimeSpan GetTimeRemaining()
    {
        try
        {
            return _endDate - TimerService.instance.utcNow;
        }
        catch
        {
            return TimeSpan.MinValue;
        }
    }

    private void ShowOfferWallDirectly()
    {
        if(OfferwallService.instance.offersAreAvailable)
            {
                OfferwallService.instance.ShowOffers();
            }
    }

    // events
    private void ShowFreeOfferDialog()
    {
        ScreenManager.instance.ShowDialogAsync<FreeOffersDialog>("FreeOffersDialog", true, false,
            delegate(FreeOffersDialog dialog)
            {
                dialog.Setup();
            });
    }
    // ### Server

    //auto update server data
    private void UpdateSaleDataFromServer()
    {
        BackendServiceCallManager.instance.GetOfferWallMapScreenEntranceData(SoltaVex.Services.PlayerID.PlayerID.GetPlayerID(), delegate (JsonData json)
        {
            try
            {
                string msgsString = json["msg"].ToString();
                _msgtext.text = msgsString;

                //start date handling
                _startDate = BackendServiceCallManager.ParseServerDateUTC(json["dateStart"].ToString());
                _endDate = BackendServiceCallManager.ParseServerDateUTC(json["dateEnd"].ToString());

                if ((TimerService.instance.utcNow - _startDate).TotalSeconds > 0) //sale is On
                {
                    IsSalesOn = true;
                    UpdateTimerText();
                }
                else
                { //waiting for purchase
                    IsSalesOn = false;
                }
            }
            catch (Exception e) when (e is KeyNotFoundException || e is NullReferenceException)
            {
                IsSalesOn = false;
                Debug.Log(e.Message);
            }
        }
        ,
                delegate(BackendError error)
                {
                    Debug.LogWarningFormat("getOfferwallSale error: {0}", error.errorDescription);
                });
    }

    /// <summary>
    /// During a sale the wall opens directly. Otherwise users who received all free offer credits
    /// are sent to the wall, and everyone else gets the free-offers dialog. Each of these two
    /// branches first sends its own Mentor event.
    /// </summary>
    public void ShowOfferWall()
    {
        if (IsSalesOn)
        {
            ShowOfferWallDirectly();
        }
        else
        {
            if (UserData.current.oneTimeOffersState.allFreeOfferCreditsReceived)
            {
                Mentor.Instance.SendEvent(new TPBActionEvent("offerWall", "park"));
                ShowOfferWallDirectly();
            }
            else
            {
                Mentor.Instance.SendEvent(new TPBActionEvent("freeOffers", "park"));
                ShowFreeOfferDialog();
            }
        }
    }
}
