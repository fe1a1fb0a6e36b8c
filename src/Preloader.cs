/*
 * Runs app startup as one chain of coroutines and callbacks. It waits for the advertising ID cache
 * and a network connection, then asks the backend for an asset version and starts AssetManager. It
 * measures the bundle download, asks for Wi-Fi permission when bytes are pending, then downloads
 * and loads the configured bundles. Next it sets up AB tests, loads data and the main scene, and
 * fades itself out before destroying itself. The flags _assetManagerInitialized,
 * _assetManagerComplete and _gameFeaturesLoaded carry state from the callbacks to Start. Load
 * failures go through ShowErrorDialog, which picks a dialog by exception type and may restart
 * AssetManager initialization.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using SoltaVex.ThirdParty.LitJson;
using SoltaVex.Services.ABTests;
using SoltaVex.Services.AssetManagement;
using System.Collections;
using TMPro;
using System.IO;
using System;
using System.Collections.Generic;
using SoltaVex.Core;
using SoltaVex.GenericStore;
using SoltaVex.Services;
using SoltaVex.Services.Mentor;
using UnityEngine.UI;
using Debug = SoltaVex.Core.Debug;

/// <summary>
/// Awake stores the static instance; the IResettable.Reset call made by ResetQueue.RunResetSteps
/// clears it again.
/// </summary>
public class Preloader : MonoBehaviour, IResettable
{
    [SerializeField]
    private CanvasGroup _canvasGroup;

    [SerializeField]
    private GameObject _backgroundContainer;

    [SerializeField]
    private GameObject _tipsContainer;

    [SerializeField]
    private TextMeshProUGUI _tipsText;

    /// <summary>
    /// Seconds for the canvas fade in FinishLoad; zero or less makes the alpha drop by 1000 per
    /// second, which ends the fade within about a frame.
    /// </summary>
    [SerializeField]
    private float _crossFadeTime = 0.5f;

    /// <summary>
    /// Seconds that TipsSequence waits between random tips.
    /// </summary>
    [SerializeField]
    private float _tipRefreshTime = 5f;
    
    [SerializeField]
    private GameObject _spinner;

    [SerializeField]
    private GameObject _assetLoadingContainer;

    [SerializeField]
    private BasicDialog _errorDialog;

    [SerializeField]
    private SaveSelectionDialog _saveSelectionDialog;

    [SerializeField]
    private GameObject _banDialogContainer;

    [SerializeField]
    private GameObject _maintenanceDialogContainer;

    [SerializeField]
    private BasicDialog _wifiDialog;

    /// <summary>
    /// Format string whose {0} gets the download size in megabytes; escaped "\n" sequences in it
    /// become real line breaks.
    /// </summary>
    [SerializeField]
    private string _wifiDialogBody;

    [SerializeField]
    private string _wifiDialogTitle;

    [SerializeField]
    private LoadingBar[] _loadingBars;
    /// <summary>
    /// Last total handed to InitializeLoadingBars, read by the Wi-Fi popup text; LoadGame later
    /// resets it to 0 for the scene-load bar.
    /// </summary>
    private long _totalFileSize;

    /// <summary>
    /// Exit condition for TipsSequence; only FinishLoad sets it, and only on the fade path.
    /// </summary>
    private bool _exitTips;

    /// <summary>
    /// Captured in Start so that retry callbacks can undo the raise to 100 done by ShowDialog.
    /// </summary>
    private int _defaultCanvasSortingOrder;
    private Canvas _canvas;
    /// <summary>
    /// Looks up the Canvas component on first use and caches it in _canvas.
    /// </summary>
    private Canvas canvas { get { _canvas = _canvas ?? GetComponent<Canvas>(); return _canvas; } }
    /// <summary>
    /// Loaded in Awake and released by LoadAssetBundles once every configured bundle has loaded.
    /// </summary>
    private AssetDownloadConfigurationData _assetDownloadSettings;

    /// <summary>
    /// True only after every configured bundle has loaded; Start waits on it through
    /// AreAssetsLoaded, and FinishLoad keeps waiting while it is false.
    /// </summary>
    private bool _assetManagerComplete;
    /// <summary>
    /// Set as soon as AssetManager reports initialization, before any download starts.
    /// </summary>
    private bool _assetManagerInitialized;
    public bool assetManagerInitialized { get { return _assetManagerInitialized; } }
    #region AB Tests

    // AB Tests
    protected JsonData _testUrlsData;
    /// <summary>
    /// Both this and _testUrlsData are filled by backend auxiliary data handlers; AB test setup in
    /// Start runs only if both arrived.
    /// </summary>
    protected JsonData _testGroupsData;
    private bool _abTestsInitialized;
    public bool abTestsInitialized { get { return _abTestsInitialized; } }

    /// <summary>
    /// Set by both the success and failure callbacks of LoadFeatureSettings, so a failure there
    /// does not stall startup.
    /// </summary>
    private bool _gameFeaturesLoaded;

    #endregion //AB Tests

    #region Timeout
    private bool _didTimeout;
    private Coroutine _timeoutCoroutine;
    /// <summary>
    /// Seconds of real time, unaffected by timeScale, before CheckTimeout treats the connection as
    /// timed out.
    /// </summary>
    private const float TIME_OUT = 60;

    #endregion //Timeout

    #region ShowID
    private Coroutine _showIdCoroutine;
    private int _showIdTapCount;
    private int _showIdTime = 3;
    /// <summary>
    /// With these values, five taps within three seconds of the first tap open the support dialog.
    /// </summary>
    private int _showIdTapThreshold = 5;
    #endregion //ShowID
    /// <summary>
    /// Byte total reported by GetBytesToDownload; at zero, download progress callbacks only empty
    /// the bars.
    /// </summary>
    private long _totalBytes = 0L;
    private bool _beginDownloading = false;
    private bool _wifiPopupOnScreen;
    /// <summary>
    /// Ensures the Wi-Fi popup shows at most once, even when errors make initialization run again.
    /// </summary>
    private bool _wifiPopupAppeared;
    static Preloader _instance;
    public static Preloader instance { get { return _instance; } }
	AssetManagerDownloads _assetManagerDownloads;

    void IResettable.Reset()
    {
        _instance = null;
    }

    /// <summary>
    /// Runs before Start, so the instance and the bundle settings already exist when the startup
    /// coroutine and the download callbacks need them.
    /// </summary>
    private void Awake()
    {
        _instance = this;
        _instance.RegisterForReset();
        _assetDownloadSettings = Resources.Load<AssetDownloadConfigurationData>("Data/Settings/AssetDownloadSettings");
    }

    public void Show()
    {
        Canvas cvs = canvas;
        if (cvs != null)
        {
            cvs.enabled = true;
        }
    }

    public void Hide()
    {
        Canvas cvs = canvas;
        if(cvs != null)
        {
            cvs.enabled = false;
        }
    }

	public void ShowContentDownloadContainer()
	{
		_assetLoadingContainer.SetActive(true);
		_backgroundContainer.SetActive(false);
	}

	public void HideContentDownloadContainer()
	{
		_assetLoadingContainer.SetActive(false);
        _backgroundContainer.SetActive(true);
	}

    /// <summary>
    /// Each stage yields until the previous one's flag or callback completes, so the order below is
    /// the startup order.
    /// </summary>
    IEnumerator Start()
    {
        // Keeps the preloader alive through the scene load in LoadGame; FinishLoad destroys it
        // explicitly.
        DontDestroyOnLoad(this);

        if (_maintenanceDialogContainer != null)
        {
            DontDestroyOnLoad(_maintenanceDialogContainer);
        }

        _backgroundContainer.SetActive(true);
        _assetLoadingContainer.SetActive(false);

        _canvas = GetComponent<Canvas>();
        _tipsContainer.SetActive(true);
        // Reads the sorting order only after _canvas is cached on the line above.
        _defaultCanvasSortingOrder = _canvas.sortingOrder;

        FeatureSettings.instance.LoadFeatureSettings(() => { _gameFeaturesLoaded = true; }, () => { _gameFeaturesLoaded = true; });

        if (_saveSelectionDialog != null)
        {
            _saveSelectionDialog.gameObject.SetActive(false);
        }

        Application.targetFrameRate = 30;
        GameController controller = BaseGameController.instance as GameController;
        // Stays false until FinishLoad runs after the main scene has loaded.
        controller.isSceneLoaded = false;
        // These handlers only store the testUrls and testGroups payloads; GetABTestArgs reads them
        // later.
        BackendServiceCallManager.instance.AddAuxiliaryDataHandler("testUrls", OnTestUrlsReceived);
        BackendServiceCallManager.instance.AddAuxiliaryDataHandler("testGroups", OnTestGroupsReceived);

        bool advertisingIDCached = false;
        // The callback sets the flag whatever isCached is, so the loop waits for completion, not
        // success.
        SoltaVex.Services.PlayerID.PlayerID.CacheAdvertisingID((bool isCached) => { advertisingIDCached = true; });
        while (!advertisingIDCached)
        {
            yield return null;
        }

        #region Check Connection

        ConnectionTester.ConnectionStatusUpdate listener = null;

        bool connected = ConnectionTester.isConnected;

        // When offline, the loop ends on the first status update the listener gets; the listener
        // is then removed so it does not stay subscribed.
        if (!connected)
        {
            listener = (bool isConnected) => { connected = true; };
            ConnectionTester.OnConnectionStatusUpdate += listener;
            ConnectionTester.StartConnectionPolling();
            while (!connected)
            {
                yield return null;
            }
            ConnectionTester.OnConnectionStatusUpdate -= listener;
        }

        #endregion //Check Connection

        #region Setup Asset Manager

        SoltaVex.Services.AssetManagement.BuildConfig.SetConfigName("BuildConfig");

        string playerId = SoltaVex.Services.PlayerID.PlayerID.GetPlayerID();

        // Both the success and error handlers start AssetManager initialization; the error path
        // passes an empty version.
        BackendServiceCallManager.instance.GetAssetVersion(playerId, OnAssetVersionReceivedHandler, OnAssetVersionErrorHanlder);

        // Covers initialization, download and bundle loading; a failure leaves the flag false and
        // the error dialog's retry paths restart the work.
        yield return new WaitUntil(AreAssetsLoaded);

        #endregion //Setup Asset Manager
        controller.areAssetsLoaded = true;

        #region AB Tests

        while (!controller.isGenericStoreLoaded)
        {
            yield return null;
        }
        // Gives the frame in which the store finished loading a chance to complete before AB tests
        // start.
        yield return new WaitForEndOfFrame();

        if (_testUrlsData != null && _testGroupsData != null)
        {
            if (!ABTestManager.instance.initialized)
            {
                bool doDownloads = false;
                ABTestArgs[] abTestArgs = GetABTestArgs();

                // Remote init errors are ignored; if the success callback never fires, local
                // initialization runs instead of downloads.
                yield return ABTestManager.instance.InitializeRemote(abTestArgs,
                    () => { doDownloads = true; },
                    (Exception exception) => { });

                if (doDownloads)
                {
                    yield return ABTestManager.instance.DoDownloads((Exception exception) => { });
                }
                else
                {
                    yield return ABTestManager.instance.InitializeLocal();
                }
            }
        }

        // Set even when the test data was missing or setup failed, so anything waiting on it is
        // not blocked.
        _abTestsInitialized = true;

        #endregion //AB Tests

        while (!_assetManagerInitialized || !_gameFeaturesLoaded)
        {
            yield return null;
        }

        // Data loading runs alongside LoadGame, which only waits for localization from it.
        StartCoroutine(DataManager.instance.LoadDataAsync());
        yield return LoadGame();
    }

    private bool AreAssetsLoaded()
    {
        return _assetManagerComplete;
    }

    /// <summary>
    /// Waits for localization, then starts tips and waits for the "prefabs" and "materials" bundles
    /// before loading the scene. It reuses the loading bars for scene progress and hands off to
    /// FinishLoad without waiting on it.
    /// </summary>
    private IEnumerator LoadGame()
    {
        StartCoroutine(DataManager.instance.LoadServicesAsync());

        while (!DataManager.instance.isLocalizationInitialized)
        {
            yield return null;
        }

        StartCoroutine(TipsSequence(() => { return _exitTips; }));

		while(!AssetManager.Instance.IsBundleLoaded("prefabs") || !AssetManager.Instance.IsBundleLoaded("materials"))
        {
            yield return null;
        }
		
        AsyncOperation asyncOp = SceneManager.LoadSceneAsync("RalleTo");
        // A zero total switches the bars from byte progress to the percentage that
        // UpdateLoadingBars(float, string) sets.
        InitializeLoadingBars(0L);

        while (!asyncOp.isDone)
        {
            UpdateLoadingBars(asyncOp.progress, "Eating Ravioli...");
            yield return null;
        }

        SetLoadingBarsFull();

        LinkShaders("prefabs");

        StartCoroutine(FinishLoad());

    }

    /// <summary>
    /// Cancel quits the app and accept starts the download. The body shows _totalFileSize, which
    /// DownloadWithPermission sets just before this call.
    /// </summary>
    public void ShowWifiRecommendationPopup()
    {
        ShowWifiDialog(_wifiDialogTitle,
                   (string.Format(_wifiDialogBody, FormattingUtilities.BytesToMegabytes(_totalFileSize)).Replace("\\n", "\n")),
                    "ACCEPT",
                    CancelBundleDownload,
                    BeginDownloadOfAssetBundles);
        _wifiPopupOnScreen = true;
        // Keeps the popup flag cleared once accept sets _beginDownloading.
        StartCoroutine(WaitOnWifiPopup());
    }

    public void CancelBundleDownload()
    {
        Application.Quit();
    }

    public void BeginDownloadOfAssetBundles()
    {
        _wifiDialog.gameObject.SetActive(false);
        _beginDownloading = true;
        // Both flags end up true; WaitOnWifiPopup then sees _beginDownloading and clears
        // _wifiPopupOnScreen.
        _wifiPopupOnScreen = _beginDownloading;
    }

    /// <summary>
    /// Yields each frame until accept sets _beginDownloading. If no popup was shown,
    /// _wifiPopupOnScreen is false and the coroutine ends at once.
    /// </summary>
    public IEnumerator WaitOnWifiPopup()
    {
        while (_wifiPopupOnScreen)
        {
            if (!_beginDownloading)
            {
                yield return null;
            }
            else
            {
                _wifiPopupOnScreen = false;
            }
        }
    }

    /// <summary>
    /// Expects an "assetVersion" key and stores it globally before passing it to AssetManager.
    /// </summary>
    private void OnAssetVersionReceivedHandler(JsonData data)
    {
        BaseGameController.assetVersion = data["assetVersion"].ToString();
        StartCoroutine(AssetManager.Instance.Initialize(OnAssetManagerInit, ShowErrorDialog, BaseGameController.assetVersion));
    }

    private void OnAssetVersionErrorHanlder(BackendError error)
    {
        StartCoroutine(AssetManager.Instance.Initialize(OnAssetManagerInit, ShowErrorDialog, string.Empty));
    }

    private void OnTestUrlsReceived(JsonData jsonData)
    {
        _testUrlsData = jsonData;
    }

    private void OnTestGroupsReceived(JsonData jsonData)
    {
        _testGroupsData = jsonData;
    }

    /// <summary>
    /// Builds one ABTestArgs per key under "tests" and returns an empty array if either payload is
    /// null or the URL data is empty.
    /// </summary>
    private ABTestArgs[] GetABTestArgs()
    {
        if (_testUrlsData == null || _testGroupsData == null || _testUrlsData.Count == 0)
        {
            return new ABTestArgs[] { };
        }

        string url = (string)_testUrlsData["url"];
        int index = 0;
        JsonData allData = _testUrlsData["tests"];
        // The array is sized to the key count, and the loop fills one slot per key in order.
        ABTestArgs[] abTestArgs = new ABTestArgs[allData.Keys.Count];
        foreach (string key in allData.Keys)
        {
            JsonData expiresJson = allData[key]["expires"];
            long expires = 0;
            // Accepts either a boolean or a number for "expires": true becomes 1, false becomes 0,
            // and numbers are cast to long.
            if (expiresJson.IsBoolean)
            {
                bool expir = (bool)expiresJson;
                expires = (expir ? 1 : 0);
            }
            else
            {
                expires = (long)expiresJson;
            }
            string testName = (string)allData[key]["assetBundle"];
            // Joins the base "url" and the test's "assetBundle" with a slash: a base of cdn and a
            // bundle of testA gives cdn/testA.
            string assetBundleUrl = string.Format("{0}/{1}", url, testName);
            abTestArgs[index] = new ABTestArgs(assetBundleUrl, expires);
            index++;
        }
        return abTestArgs;
    }

    /// <summary>
    /// Counts taps only once the canvas, error dialog, user and core configuration all exist. The
    /// first counted tap starts a three-second countdown that resets the count. Reaching the
    /// threshold stops that countdown and opens the support dialog.
    /// </summary>
    public void IncrementShowIdTap()
    {
        if (null != _canvas && null != _errorDialog && null != BaseGameController.instance && BaseGameController.instance.user != null &&
            DataManager.instance != null && null != DataManager.instance.coreConfigurationData)
        {
            _showIdTapCount++;

            if (_showIdTapCount >= _showIdTapThreshold)
            {
                _showIdTapCount = 0;
                if (_showIdCoroutine != null)
                {
                    StopCoroutine(_showIdCoroutine);
                    _showIdCoroutine = null;
                }

                string userId = BaseGameController.instance.user.playerId;

                ShowDialog("CONTACT SUPPORT", "Sorry you are having trouble, tap below to contact support!", "CONTACT US", SetDialogInactive, HandleUserIDPressed);
            }
            else
            {
                if (_showIdCoroutine == null)
                {
                    _showIdCoroutine = StartCoroutine(ShowIdCountdown());
                }
            }
        }
    }

    private IEnumerator ShowIdCountdown()
    {
        yield return new WaitForSeconds(_showIdTime);

        _showIdTapCount = 0;
        _showIdCoroutine = null;
    }

    /// <summary>
    /// Closes the dialog first, then opens the support URL only when the controller returns a
    /// non-empty one.
    /// </summary>
    public void HandleUserIDPressed()
    {
        SetDialogInactive();
        string zendeskURL = BaseGameController.instance.GetZenDeskUrl();
        if (!string.IsNullOrEmpty(zendeskURL))
        {
            Application.OpenURL(zendeskURL);
        }
    }

    public void ShowBanDialog()
    {
        _banDialogContainer.SetActive(true);
    }

    public void ShowMaintenanceDialog()
    {
        _maintenanceDialogContainer.SetActive(true);
    }

    public void SetDialogInactive()
    {
        _errorDialog.gameObject.SetActive(false);
    }

    /// <summary>
    /// Null entries in _loadingBars are skipped here and in every bar helper below.
    /// </summary>
    private void InitializeLoadingBars(long totalFileSize)
    {
        _totalFileSize = totalFileSize;
        for (int i = 0; i < _loadingBars.Length; i++)
        {
            if (_loadingBars[i] != null)
            {
                _loadingBars[i].Initialize(totalFileSize);
            }
        }
    }

    /// <summary>
    /// Byte-based progress, used while bundles download.
    /// </summary>
    private void UpdateLoadingBars(long bytes)
    {
        for (int i = 0; i < _loadingBars.Length; i++)
        {
            if (_loadingBars[i] != null)
            {
                _loadingBars[i].SetFileProgress(bytes);
            }
        }
    }

    /// <summary>
    /// Fraction and label, used for scene loading and data loading.
    /// </summary>
    private void UpdateLoadingBars(float percentage, string text)
    {
        for (int i = 0; i < _loadingBars.Length; i++)
        {
            if (_loadingBars[i] != null)
            {
                _loadingBars[i].SetProgressBar(percentage, text);
            }
        }
    }

    private void SetLoadingBarsFull()
    {
        for (int i = 0; i < _loadingBars.Length; i++)
        {
            if (_loadingBars[i] != null)
            {
                _loadingBars[i].SetFileProgressFull();
            }
        }
    }

    private void SetLoadingBarsEmpty()
    {
        for (int i = 0; i < _loadingBars.Length; i++)
        {
            if (_loadingBars[i] != null)
            {
                _loadingBars[i].SetFileProgressEmpty();
            }
        }
    }

    /// <summary>
    /// Starts the 60-second timer on the first call. Once it elapses and no error dialog is up, it
    /// reports an IOException, which ShowErrorDialog turns into the connect-and-retry dialog.
    /// </summary>
    void CheckTimeout()
    {
        if (_timeoutCoroutine == null)
        {
            BeginTimeout();
        }

        if (_didTimeout && !_errorDialog.isActiveAndEnabled)
        {
            ShowErrorDialog(new IOException("Connection timeout"));
        }
    }

    /// <summary>
    /// Stops any running timer and clears _didTimeout before starting a new one.
    /// </summary>
    void BeginTimeout()
    {
        CancelTimeout();
        _timeoutCoroutine = StartCoroutine(Timeout(TIME_OUT));
    }

    void CancelTimeout()
    {
        if (_timeoutCoroutine != null)
        {
            StopCoroutine(_timeoutCoroutine);
        }

        _timeoutCoroutine = null;
        _didTimeout = false;
    }

    /// <summary>
    /// A timeout of zero or less marks the timeout at once.
    /// </summary>
    private IEnumerator Timeout(float timeout)
    {
        if (timeout > 0)
        {
            yield return new WaitForSecondsRealtime(timeout);
        }
        _didTimeout = true;
    }

    public void LinkShaders(string assetBundleName)
    {
    }

    #region AssetManager

    void OnAssetManagerInit()
    {
        _assetManagerInitialized = true;
        StartCoroutine(AssetManagerDownloadSize());
    }

    /// <summary>
    /// Asks only for bundles that need a download, then reports their total size to
    /// DownloadWithPermission or the error to DownloadSizeFailed.
    /// </summary>
    private IEnumerator AssetManagerDownloadSize()
    {
        string[] allBundles = AssetManager.Instance.GetBundlesReqiringDownload();
		_assetManagerDownloads = AssetManager.Instance.CreateDownloadHandler(allBundles);
        yield return _assetManagerDownloads.GetBytesToDownload(DownloadWithPermission, DownloadSizeFailed);
    }

    /// <summary>
    /// Sizes the bars to the byte total and shows the Wi-Fi popup only for a non-zero first
    /// download. It then hands DoDownloads a new WaitOnWifiPopup coroutine instance.
    /// </summary>
    private void DownloadWithPermission(long size)
    {
        _totalBytes = size;
        InitializeLoadingBars(_totalBytes);
        if (_totalBytes > 0L && !_wifiPopupAppeared)
        {
            ShowWifiRecommendationPopup();
            _wifiPopupAppeared = true;
        }
		_assetManagerDownloads.DoDownloads(OnAssetManagerDownloaded, ShowErrorDialog, OnAssetManagerDownloadProgress, WaitOnWifiPopup());
	}

    private void DownloadSizeFailed(System.Exception e)
    {
        ShowErrorDialog(e);
    }

    /// <summary>
    /// With no bytes to fetch, progress callbacks keep the bars empty instead of dividing against a
    /// zero total.
    /// </summary>
    void OnAssetManagerDownloadProgress(long bytesDownloaded)
    {
        if (_totalBytes > 0)
        {
            UpdateLoadingBars(bytesDownloaded);
        }
        else
        {
            SetLoadingBarsEmpty();
        }
    }

    void OnAssetManagerDownloaded()
    {
        StartCoroutine(LoadAssetBundles());
    }

    /// <summary>
    /// Bundles load one at a time in the configured order. The pass stops after a reported
    /// error, and the settings asset is released only after a complete pass.
    /// </summary>
    IEnumerator LoadAssetBundles()
    {
        IEnumerable<string> assetBundlesToLoad = _assetDownloadSettings.GetBundlesToLoad();
        bool loadFailed = false;
        foreach (string assetBundle in assetBundlesToLoad)
        {
            // The error callback both flags the failure and shows a dialog; the check after the
            // yield then ends the pass.
            yield return AssetManager.Instance.LoadBundle(assetBundle, null, (Exception e) => { loadFailed = true; ShowErrorDialog(e); });
            if (loadFailed)
            {
                yield break;
            }
        }

        Resources.UnloadAsset(_assetDownloadSettings);
        _assetDownloadSettings = null;
        OnAssetManagerLoaded();
    }

    /// <summary>
    /// Completing here ends the WaitUntil in Start.
    /// </summary>
    void OnAssetManagerLoaded()
    {
        _assetManagerComplete = true;
        SetLoadingBarsFull();
    }

    #endregion // AssetManager

    /// <summary>
    /// A sorting order of 100 puts the dialog's canvas on top; only the retry callbacks in
    /// ShowErrorDialog restore the default.
    /// </summary>
    public void ShowDialog(string title, string content, string okButtonText, Action cancelCallback, Action okCallback, bool hideCancel = false)
    {
        _canvas.sortingOrder = 100;
        _errorDialog.gameObject.SetActive(true);
        _errorDialog.Initialize(title, content, okButtonText, cancelCallback, okCallback, hideCancel);
    }

    /// <summary>
    /// Unlike ShowDialog, this leaves the canvas sorting order unchanged.
    /// </summary>
    public void ShowWifiDialog(string title, string content, string okButtonText, Action cancelCallback, Action okCallback, bool hideCancel = false)
    {
        _wifiDialog.gameObject.SetActive(true);
        _wifiDialog.Initialize(title, content, okButtonText, cancelCallback, okCallback, hideCancel);
    }

    /// <summary>
    /// Each call adds another handler pair with += and removes none, so a later selection also
    /// calls the onComplete callbacks of earlier calls.
    /// </summary>
    public void ShowSaveSelectionDialog(string remoteSeasonLabel, string remoteLastSave, int remoteHashcoinAmount, int remoteLiquorAmount, 
                                        string localSeasonLabel, string localLastSave, int localHashcoinAmount, int localLiquorAmount,
                                        Action<GSSelectionType> onComplete)
    {
        _saveSelectionDialog.gameObject.SetActive(true);

        _saveSelectionDialog.SetRemoteContentDetails(remoteSeasonLabel, remoteLastSave, remoteHashcoinAmount, remoteLiquorAmount);
        _saveSelectionDialog.SetLocalContentDetails(localSeasonLabel, localLastSave, localHashcoinAmount, localLiquorAmount);

        if (onComplete != null)
        {
            _saveSelectionDialog.onRemoteSelected += () =>
            {
                onComplete(GSSelectionType.REMOTE);
                _saveSelectionDialog.gameObject.SetActive(false);
            };

            _saveSelectionDialog.onLocalSelected += () =>
            {
                onComplete(GSSelectionType.LOCAL);
                _saveSelectionDialog.gameObject.SetActive(false);
            };
        }

    }

    public void StopLoadingVisuals()
    {
        if (_tipsContainer != null)
        {
            _tipsContainer.SetActive(false);
        }

        if (_spinner != null)
        {
            _spinner.SetActive(false);
        }
    }

    /// <summary>
    /// Shows badges only while local time is strictly between the start and end times. Each badge
    /// valid for the platform is created under the background container and placed by its anchored
    /// position.
    /// </summary>
    public void ApplyEventBadges(EventBadgeData badgeData)
    {
        if (System.DateTime.Now > badgeData.badgeVisibilityStartTime && System.DateTime.Now < badgeData.badgeVisibilityEndTime)
        {
            for (int i = 0; i < badgeData.badges.Count; ++i)
            {
                if (badgeData.badges[i].IsValidPlatform() == true)
                {
                    GameObject badge = GameObject.Instantiate(badgeData.badges[i].badge);

                    badge.transform.SetParent(_backgroundContainer.transform, false);
                    (badge.transform as RectTransform).anchoredPosition = badgeData.badges[i].anchoredPosition;
                }
            }
        }
    }

    /// <summary>
    /// FileNotFoundException derives from IOException, so its branch must come before the general
    /// IOException branch. Retry branches restore the sorting order, hide the dialog and restart
    /// AssetManager with an empty version; their cancel quits. Every branch logs the exception and,
    /// if Mentor allows, sends an error event.
    /// </summary>
    void ShowErrorDialog(System.Exception e)
    {
        if (e is System.Net.WebException)
        {
            ShowDialog("UPDATE!", "An update is required and download failed. Please make sure you are online and try again!", "TRY AGAIN", Application.Quit, () =>
            {
                _canvas.sortingOrder = _defaultCanvasSortingOrder;
                _errorDialog.gameObject.SetActive(false);
                StartCoroutine(AssetManager.Instance.Initialize(OnAssetManagerInit, ShowErrorDialog, string.Empty));
            });
        }
        else if (e is System.Resources.MissingManifestResourceException)
        {
            ShowDialog("Manifest Error", e.Message, "Quit", null, Application.Quit, true);
        }
        else if (e is System.IO.FileNotFoundException)
        {
            ShowDialog("CONNECT!", "Connect to the internet and try again!  After an initial small download, you can play the game offline!", "TRY AGAIN", Application.Quit, () =>
            {
                _canvas.sortingOrder = _defaultCanvasSortingOrder;
                _errorDialog.gameObject.SetActive(false);
                StartCoroutine(AssetManager.Instance.Initialize(OnAssetManagerInit, ShowErrorDialog, string.Empty));
            });
        }
        else if (e is System.TypeLoadException)
        {
            ShowDialog("Manifest Type Mismatch", e.Message, "Quit", null, Application.Quit, true);
        }
        else if (e is System.NullReferenceException)
        {
            ShowDialog("No Asset Data", e.Message, "Quit", null, Application.Quit, true);
        }
        else if (e is System.IO.IOException)
        {
            ShowDialog("CONNECT!", "Please connect to the internet and try again!  After an initial small download, you can play the game offline!", "TRY AGAIN", Application.Quit, () =>
            {
                _canvas.sortingOrder = _defaultCanvasSortingOrder;
                _errorDialog.gameObject.SetActive(false);
                // Only this retry path kills running initialization and download tasks before
                // starting again.
                CancelLoadTasks();
                StartCoroutine(AssetManager.Instance.Initialize(OnAssetManagerInit, ShowErrorDialog, string.Empty));
            }, true);
        }
        else
        {
            ShowDialog("SOMETHING'S F**KY!", e.Message, "OKAY", null, Application.Quit, true);
        }

        Debug.LogException(e);

        if (Mentor.Instance.canSendEvents)
        {
            Mentor.Instance.SendEvent(new ErrorEvent(e, e.GetType().Name, "Asset Load Error", string.Empty, "Preloader", "ShowErrorDialog"));
        }
    }

    private void CancelLoadTasks()
    {
        AssetManager.Instance.KillInitializationTask();
        AssetManager.Instance.KillDownloadTasks();
    }

    #region Loading

    private DateTime _eventStartTime = DateTime.MinValue;
    private DateTime _eventEndTime = DateTime.MinValue;
    private List<string> _eventAssetBundleUrls = new List<string>();

    /// <summary>
    /// Marks the scene loaded, then waits for controller init, the end of any intro sequence and
    /// full bundle loading. Meanwhile, once bundles are loaded, the bars show DataManager progress:
    /// 3 of 12 files gives 0.25.
    /// </summary>
    private IEnumerator FinishLoad()
    {
        GameController controller = BaseGameController.instance as GameController;

        controller.RegisterEventDatesFromBackend(_eventStartTime, _eventEndTime);

        controller.isSceneLoaded = true;

        bool introWasActive = false;

        while (!controller.isInitialized || controller.introSequenceActive || !_assetManagerComplete)
        {
            // Records whether an intro ran at any point; if one did, the fade below is skipped and
            // the object is destroyed right away.
            if (controller.introSequenceActive && !introWasActive)
            {
                introWasActive = true;
            }

            if (_assetManagerComplete)
            {
                UpdateLoadingBars((float)DataManager.instance.currentFilesLoaded / (float)DataManager.instance.totalFilesLoading, DataManager.instance.loadStage);
            }

            yield return null;
        }

        yield return Resources.UnloadUnusedAssets();

        if (!introWasActive)
        {
			yield return new WaitForSeconds(0.5f);
            _exitTips = true;
            float cfTime = _crossFadeTime;
            // With the default 0.5 seconds, delta is 2, so at 30 fps each frame lowers the alpha
            // by about 0.067 and the fade takes about 15 frames.
            float delta = (cfTime > 0f) ? 1f / cfTime : 1000f;
            float alpha = 1f;
            while (alpha > 0f)
            {
                _canvasGroup.alpha = alpha;
                alpha -= delta * Time.deltaTime;
                yield return null;
            }

            yield return new WaitForSeconds(0.5f);
        }

		Destroy(this.gameObject);
    }

    /// <summary>
    /// Shows a random localized tip every _tipRefreshTime seconds. The exit condition is checked
    /// only between waits, so one tip can remain after it turns true.
    /// </summary>
    private IEnumerator TipsSequence(Func<bool> exitCondition)
    {
        yield return new WaitUntil(() => { return DataManager.instance != null && DataManager.instance.isLocalizationInitialized; });

        while (!exitCondition())
        {
            _tipsText.text = DataManager.instance.uiLocalizationSettings.GetRandomTip();
            yield return new WaitForSeconds(_tipRefreshTime);
        }
    }

    #endregion // Loading
}
