/*
 * Boots the game and keeps it running. Awake registers the store services and starts Facebook
 * setup. Start waits up to about five seconds for a connection, registers backend auxiliary-data
 * handlers and loads the save asynchronously. OnGenericStoreLoaded builds the user, season
 * progress and event progress objects, and OnUserLoaded then sets up analytics and may play the
 * intro. WaitForData waits for data, the scene and the "prefabs" bundle, marks the controller
 * initialized and queues the startup dialogs and tutorials through SequenceService. ResetGame
 * splits a reset into three queued steps, and LateUpdate runs one of them per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Core;
using SoltaVex.GenericStore;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Mentor;
using SoltaVex.Services.PlayerID;
using SoltaVex.ThirdParty.LitJson;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Reads and writes the user held by BaseGameController, the same object other code reaches through
/// BaseGameController.instance.user.
/// </summary>
public class GameController : BaseGameController
{
  /// <summary>
  /// Screen shown at the end of both the first-start and the returning-player startup sequences.
  /// </summary>
  [SerializeField]
  private ScreenID _startScreen = ScreenID.Map;

  /// <summary>
  /// Loaded only on first start by ShowIntroSequence, instantiated once, and destroyed when its
  /// IntroSequence reports isFinished.
  /// </summary>
  [SerializeField]
  [WeakReference]
  private AssetReferencePrefab _introSequencePrefab;

  /// <summary>
  /// Seconds to wait after the intro object is destroyed before _introSequenceActive is cleared and
  /// the intro bundle is unloaded.
  /// </summary>
  [SerializeField]
  private float _minimumIntroSeqLoadScreenTime = 2f;

  /// <summary>
  /// Static, so it outlives this controller when a reset destroys it; SetupIronSourceEvents creates
  /// the object only when this is still null.
  /// </summary>
  private static IronSourceEvents _ironSourceEvents;

  private MentorConfig _mentorConfig;

  /// <summary>
  /// Makes OnUserDataReceived act only on its first call.
  /// </summary>
  private bool _userDataReceived;

  /// <summary>
  /// Makes OnPurchasedDataReceived act only on its first call.
  /// </summary>
  private bool _purchaseDataReceived;

  private bool _isGenericStoreLoaded;

  /// <summary>
  /// True from the intro bundle load request until the minimum post-intro wait ends; WaitForData
  /// skips starting music while it is set, and the TOS dialogs receive its negation as a condition.
  /// </summary>
  private bool _introSequenceActive;

  /// <summary>
  /// DateTime.MinValue means no dates have been registered; only RegisterEventDatesFromBackend
  /// changes these two fields.
  /// </summary>
  private DateTime _eventStartTimeFromBackend = DateTime.MinValue;

  private DateTime _eventEndTimeFromBackend = DateTime.MinValue;

  /// <summary>
  /// Names of save objects created fresh during the load; OnUserLoaded sends one "createSaveData"
  /// event for each entry.
  /// </summary>
  private List<string> _newGSObjects = new List<string>();

  /// <summary>
  /// Kept in a field because FB.Init takes a callback with no arguments, so HandleFacebookInit
  /// reads the action from here.
  /// </summary>
  private Action _onFacebookSetupSuccessful;

  /// <summary>
  /// Pending reset steps. LateUpdate runs at most one per frame, so a scene load requested by one
  /// step happens before the next step runs.
  /// </summary>
  private Queue<Action> _resetGameQueue = new Queue<Action>();

  public AssetReferencePrefab introSequencePrefab
  {
    get
    {
      return _introSequencePrefab;
    }
  }

  public bool isGenericStoreLoaded
  {
    get
    {
      return _isGenericStoreLoaded;
    }
  }

  public bool introSequenceActive
  {
    get
    {
      return _introSequenceActive;
    }
  }

  public DateTime eventStartTimeFromBackend
  {
    get
    {
      return _eventStartTimeFromBackend;
    }
  }

  public DateTime eventEndTimeFromBackend
  {
    get
    {
      return _eventEndTimeFromBackend;
    }
  }

  /// <summary>
  /// base.Awake runs first. Startup passes a null Facebook callback, so no success action runs.
  /// isInitialized stays false until WaitForData finishes.
  /// </summary>
  protected override void Awake()
  {
    base.Awake();
    SetupGenericStore();
    Action onFacebookSetupSuccessful = null;
    SetupFacebook(onFacebookSetupSuccessful);
    SetupSRDebugger();
    SetupManifestInfo();
    isInitialized = false;
  }

  /// <summary>
  /// The backend wrapper is added as one service. The local service is added as a second service,
  /// with only the User, PermanentProgression and EventProgression categories activated.
  /// </summary>
  private void SetupGenericStore()
  {
    GenericStore.instance.AddStoreService(new BackendServiceCallStoreWrapper());
    LocalStoreService localStoreService = new LocalStoreService();
    localStoreService.ActivateCategory(Category.User);
    localStoreService.ActivateCategory(Category.PermanentProgression);
    localStoreService.ActivateCategory(Category.EventProgression);
    GenericStore.instance.AddStoreService(localStoreService);
  }

  /// <summary>
  /// Stores the callback before initializing, so a null argument clears any earlier one. If the SDK
  /// is already initialized, the handler runs synchronously here.
  /// </summary>
  public void SetupFacebook(Action onFacebookSetupSuccessful = null)
  {
    _onFacebookSetupSuccessful = onFacebookSetupSuccessful;
    if (!FB.IsInitialized)
      FB.Init(HandleFacebookInit);
    else
      HandleFacebookInit();
  }

  /// <summary>
  /// Checks IsInitialized again because the init callback can run after an unsuccessful init. The
  /// stored action fires only after ActivateApp succeeds.
  /// </summary>
  private void HandleFacebookInit()
  {
    if (FB.IsInitialized)
    {
      FB.ActivateApp();
      if (_onFacebookSetupSuccessful != null)
      {
        _onFacebookSetupSuccessful();
        return;
      }
    }
  }

  private void SetupSRDebugger()
  {
  }

  private void SetupManifestInfo()
  {
  }

  /// <summary>
  /// Removes itself from the event, so each subscription handles only one manifest load.
  /// </summary>
  private void HandleManifestLoaded()
  {
    ManifestInfo.onManifestLoaded -= HandleManifestLoaded;
    if (!(ManifestInfoHelper.environment == "STAGE"))
      return;
  }

  /// <summary>
  /// Advancing the reset here limits it to one step per frame.
  /// </summary>
  private void LateUpdate()
  {
    UpdateResetStage();
  }

  /// <summary>
  /// A non-empty queue means a reset is already in progress, so a second call only logs an error
  /// and leaves the queue as it is.
  /// </summary>
  public override void ResetGame()
  {
    if (_resetGameQueue.Count > 0)
    {
      SoltaVex.Core.Debug.LogError("An attempt was made to reset while midway through a reset!");
      return;
    }
    // Step one stops connection polling, clears tasks and the store, hides screens when a
    // ScreenManager still exists, and switches to the "Reset" scene.
    _resetGameQueue.Enqueue((Action) (() =>
    {
      ConnectionTester.StopConnectionPolling();
      TaskManager.Reset();
      GenericStore.instance.Reset();
      if ((bool) ScreenManager.instance)
        ScreenManager.instance.ShowScreen(ScreenID.None);
      SceneManager.LoadScene("Reset");
    }));
    // Step two runs a frame later. Unity defers Destroy to the end of the frame, so destroying
    // children while iterating this transform is allowed. Only bundles that are currently loaded
    // are unloaded.
    _resetGameQueue.Enqueue((Action) (() =>
    {
      ResetQueue.RunResetSteps();
      foreach (Transform transform in this.transform)
        UnityEngine.Object.Destroy((UnityEngine.Object) transform.gameObject);
                foreach (string bundle in AssetManager.Instance.GetAllDownloadedBundles())
                {
                    if (AssetManager.Instance.IsBundleLoaded(bundle))
                    {
            AssetManager.Instance.UnloadBundleAssets(bundle, true);
                    }
                }
                base.ResetGame();
    }));
    // Step three is dequeued before it runs, so the queue is already empty when it destroys this
    // object and OnDestroy logs nothing. Mentor events are deferred until the next boot's
    // SetupMentor and WaitForLoadedUser handle them.
    _resetGameQueue.Enqueue((Action) (() =>
    {
      Mentor.Instance.deferSendingEvents = true;
      Mentor.Instance.RemoveLogger<MentorLogger>();
      Mentor.Instance.RemoveLogger<DebugLogger>();
      UnityEngine.Object.Destroy((UnityEngine.Object) this.gameObject);
      SceneManager.LoadScene("Loading");
    }));
  }

  /// <summary>
  /// Dequeues before invoking, so a step that destroys this object does not leave itself counted as
  /// pending.
  /// </summary>
  private void UpdateResetStage()
  {
    if (_resetGameQueue.Count <= 0)
      return;
    _resetGameQueue.Dequeue()();
  }

  /// <summary>
  /// Steps still queued at destruction would never run, because only LateUpdate on this object
  /// executes them.
  /// </summary>
  private void OnDestroy()
  {
    if (_resetGameQueue.Count <= 0)
      return;
    SoltaVex.Core.Debug.LogError("Destroyed GameController during an intermediate stage of the reset process.\nThis is breaking the reset process. Ensure that a reset step is not destroying the game controller inadvertently.\neg. Destroy(this.gameObject) .");
  }

  /// <summary>
  /// Runs after Awake, so the store services and Facebook setup are already registered when loading
  /// starts.
  /// </summary>
  private void Start()
  {
    SetupOneSignal();
    StartLoadGame();
  }

  private void SetupOneSignal()
  {
    OneSignalNotificationHooks.Initialize(buildSettings.oneSignalAppId);
  }

  private void StartLoadGame()
  {
    StartCoroutine(LoadGame());
  }

  /// <summary>
  /// Also the entry point for retries through OnRetryLoadGameConfirmed.
  /// </summary>
  private IEnumerator LoadGame()
  {
    SetupIronSourceEvents();
    float timeOut = 0.0f;
    float timeOutMax = 5f;
    ConnectionTester.StartConnectionPolling();
    // Keeps waiting only while there is no connection and the timeout has not run out. At 60
    // frames per second the 5-second limit is about 300 frames; after that, loading goes on
    // offline.
    Predicate conditional = () =>
    {
      bool flag = timeOut >= (double) timeOutMax;
      return !ConnectionTester.isConnected && !flag;
    };
    while (conditional())
    {
      timeOut += Time.deltaTime;
      yield return null;
    }
    // The handlers are registered before the store initializes, so backend responses during the
    // load reach them.
    BackendServiceCallManager.instance.AddAuxiliaryDataHandler("user", OnUserDataReceived);
    BackendServiceCallManager.instance.AddAuxiliaryDataHandler("purchased", OnPurchasedDataReceived);
    GenericStore.instance.Initialize();
    // Waits on the areAssetsLoaded flag before starting the asynchronous save load.
    yield return new WaitUntil(AreAssetsLoaded);
    GenericStore.instance.LoadAsync(OnGenericStoreLoaded);
  }

  private bool AreAssetsLoaded()
  {
    return areAssetsLoaded;
  }

  private void SetupIronSourceEvents()
  {
    if (_ironSourceEvents != null)
      return;
    _ironSourceEvents = new GameObject("Iron Source Events", new Type[1]
    {
      typeof (IronSourceEvents)
    }).GetComponent<IronSourceEvents>();
  }

  /// <summary>
  /// flag means "continue building the user".
  /// </summary>
  private void OnGenericStoreLoaded(LoadMethod loadMethod, GSError error)
  {
    bool flag = true;
    _remoteUserLoadMethod = loadMethod;
    // A tampered save with no data blocks saving and offers a retry. A ban shows the ban dialog
    // and stops. Maintenance mode shows its dialog, but loading continues. Any other error type
    // does not change the flow.
    if (error != null)
    {
      if (error.type == GSErrorType.SaveTampered && GenericStore.instance.data.data.Count == 0)
      {
        settings.blockSaving = true;
        string content = "There was an error loading the save data. Please make sure you are connected to the Internet and try again.\n(Error code: 0x65646974)";
        Preloader.instance.ShowDialog("ERROR!", content, "OK", null, new Action(OnRetryLoadGameConfirmed), true);
        // Mentor is set up here so the error event can be sent even though no user has been built
        // yet.
        SetupMentor();
        Mentor.Instance.SendEvent(new ErrorEvent("GameController.OnGenericStoreLoaded", "GenericStore", error.message, (string) null, (string) null, (string) null));
        flag = false;
      }
      else if (error.type == GSErrorType.UserBanned)
      {
        Preloader.instance.ShowBanDialog();
        flag = false;
      }
      else if (error.type == GSErrorType.MaintenanceMode)
        Preloader.instance.ShowMaintenanceDialog();
    }
    if (flag)
    {
      // Re-enables saving, which the tampered-save branch or an earlier retry may have blocked.
      settings.blockSaving = false;
      if (GenericStore.instance.data != null)
      {
        // Each factory both supplies a default object and records the object's name in
        // _newGSObjects, so OnUserLoaded can report every object created here.
        user = GenericStore.instance.Get(() =>
            {
                _newGSObjects.Add("UserData");
                return new User();
            }, "user");
        // Covers a null result from Get: a new user is created, recorded and stored under "user".
        if (user == null)
        {
          _newGSObjects.Add("UserData");
          user = new User();
          GenericStore.instance.Set("user", user);
        }
        permanentContentProgression = GenericStore.instance.Get(() =>
            {
                _newGSObjects.Add("SeasonData");
                return new UserProgressData();
            }, "progress");
        eventContentProgression = GenericStore.instance.Get(() =>
            {
                _newGSObjects.Add("EventData");
                return new UserProgressData();
            }, "event");
        OnUserLoaded();
      }
      else
      {
        SetupMentor();
        Mentor.Instance.SendEvent(new ErrorEvent("GameController.OnGenericStoreLoaded", "GenericStore", error.message, (string) null, (string) null, (string) null));
        Preloader.instance.ShowDialog("ERROR!", "There was an error loading the save data. Please make sure you are connected to the Internet and try again.\n(Error code: 0x65646975)", "OK", null, new Action(OnRetryLoadGameConfirmed), true);
      }
    }
  }

  /// <summary>
  /// Runs once the user exists. It clears a stored Banned state, sets up Mentor with the real user
  /// and sends the install, save-creation, session and user-detail events, in that order.
  /// </summary>
  private void OnUserLoaded()
  {
    if (GenericStore.instance.userbanned == GenericStore.UserBanInfo.Banned)
      GenericStore.instance.userbanned = GenericStore.UserBanInfo.UnBanned;
    SetupMentor();
    SetupKochava();
    if (user.isNew)
      Mentor.Instance.SendEvent(new InstallEvent(InstallEvent.InstallType.New, "organic", "organic"));
    foreach (string newGsObject in _newGSObjects)
      Mentor.Instance.SendEvent(new TPBActionEvent("createSaveData", newGsObject));
    Mentor.Instance.SendEvent(new SessionBeginEvent());
    string body = user.userData.facebookConnectState.facebookAppId;
    string advertisingId = PlayerID.GetAdvertisingID();
    Mentor.Instance.SendEvent(new UserDetailsEvent(body, advertisingId));
    // previousUID is cleared after it is sent, so the account-link event goes out only once.
    if (!string.IsNullOrEmpty(GenericStore.instance.previousUID))
    {
      Mentor.Instance.SendEvent(new TPBActionEvent("AccountLink", GenericStore.instance.previousUID));
      GenericStore.instance.previousUID = string.Empty;
    }
    // The intro coroutine runs alongside WaitForData.
    if (user.userData.permanentUserDataProgress.isFirstStart)
      StartCoroutine(ShowIntroSequence());
    _isGenericStoreLoaded = true;
    StartCoroutine(WaitForData());
  }

  /// <summary>
  /// Runs on the error paths, where it falls back to MinimalMentorUser when user is null, and again
  /// from OnUserLoaded with the real user.
  /// </summary>
  private void SetupMentor()
  {
    _mentorConfig = buildSettings.GetMentorConfig();
    if (user != null)
    {
      _mentorConfig.onBeforeSendEvent += OnBeforeSendMentorEvent;
      // With no uid yet, events are held back. WaitForLoadedUser(string) sets deferSendingEvents
      // to false once backend user data and the user are both available.
      if (string.IsNullOrEmpty(GenericStore.instance.uid))
        Mentor.Instance.deferSendingEvents = true;
      Mentor.Instance.Setup(_mentorConfig, user);
    }
    else
      Mentor.Instance.Setup(_mentorConfig, new MinimalMentorUser());
    Mentor.Instance.AddLogger<MentorLogger>();
  }

  private void SetupKochava()
  {
    // Loads the configuration prefab from Resources and instantiates a copy of it.
    Instantiate(Resources.Load<GameObject>("Kochava/KochavaConfiguration"));
  }

  /// <summary>
  /// Checks every frame until DataManager is initialized, the scene is loaded and the "prefabs"
  /// bundle is in memory.
  /// </summary>
  private IEnumerator WaitForData()
  {
    while (!DataManager.instance.isInitialized || !isSceneLoaded || !AssetManager.Instance.IsBundleLoaded("prefabs"))
      yield return null;
    AudioController.instance.Setup();
    // While the intro plays, ShowIntroSequence starts the music itself when it ends.
    if (!introSequenceActive)
      AudioController.instance.PlayBackgroundMusic(DataManager.instance.audioConfigurationData.gameMusicLoop.asset);
    isInitialized = true;
    // OnGameBootstrap is subscribed just before InvokeOnInitialized, so it runs as part of that
    // invocation.
    onInitialized += OnGameBootstrap;
    InvokeOnInitialized();
    // Permission is requested if it was requested before, or once seasonIndex reaches 4. For
    // example, seasonIndex 3 with no earlier request skips it.
    if (UserData.current.notificationState.permissionRequested || UserData.current.permanentUserDataProgress.seasonIndex >= 4)
      LocalNotificationService.instance.RequestNotificationPermission();
    if (user != null)
    {
      OneSignal.SendTag("UserID", GenericStore.instance.uid);
      OneSignal.SendTag("PlayerID", user.playerId);
    }
    else
      OneSignal.SendTag("PlayerID", PlayerID.GetPlayerID());
    OneSignal.SendTag("Season", UserData.current.permanentSeasonNumber.ToString());
  }

  /// <summary>
  /// Steps run in a fixed order: wait for the asset manager, request the "intro" bundle, wait for
  /// sound, materials and intro to be ready, link shaders, load and instantiate the prefab, then
  /// play it.
  /// </summary>
  private IEnumerator ShowIntroSequence()
  {
    yield return new WaitUntil(IsAssetManagerReady);
    AssetManager.Instance.LoadBundle("intro", null, SoltaVex.Core.Debug.LogException);
    _introSequenceActive = true;
    yield return new WaitUntil(CanShowIntroSequence);
    Preloader.instance.LinkShaders("intro");
    bool complete = false;
    // LoadAsync reports through a callback, so a local flag turns that callback into a yield
    // point.
    _introSequencePrefab.LoadAsync(reference =>
          {
              complete = true;
          });
        yield return new WaitUntil(() =>
            {
                return complete;
            });
    GameObject go = Instantiate(_introSequencePrefab.asset);
    Preloader.instance.ShowContentDownloadContainer();
    IntroSequence introSequence = go.GetComponent<IntroSequence>();
    introSequence.BeginSequence();
    yield return new WaitUntil(() =>
        {
            return introSequence.isFinished;
        });
    Destroy(go);
    // Keeps the loading screen up for at least _minimumIntroSeqLoadScreenTime (2 seconds by
    // default) after the intro object is gone.
    yield return new WaitForSeconds(_minimumIntroSeqLoadScreenTime);
    _introSequenceActive = false;
    AssetManager.Instance.UnloadBundleAssets("intro", false);
    // Frees assets left unreferenced by the destroyed intro before the main music starts.
    yield return Resources.UnloadUnusedAssets();
    UserData.current.musicOn = true;
    AudioController.instance.PlayBackgroundMusic(gameMusicLoop.asset);
    AudioController.instance.PlayStinger(seasonTitleStinger.asset);
  }

  private bool IsAssetManagerReady()
  {
    return AssetManager.Instance.isReady;
  }

  /// <summary>
  /// True only when SoundKit exists and both the "materials" and "intro" bundles are loaded.
  /// </summary>
  private bool CanShowIntroSequence()
  {
    bool flag1 = SoundKit.SoundKit.instance != null;
    bool flag2 = AssetManager.Instance.IsBundleLoaded("materials");
    bool flag3 = AssetManager.Instance.IsBundleLoaded("intro");
    return flag3 && flag2 && flag1;
  }

  /// <summary>
  /// Shows the preloader again and hides its dialog, then restarts loading from the connection
  /// wait.
  /// </summary>
  private void OnRetryLoadGameConfirmed()
  {
    if ((bool) Preloader.instance)
    {
      Preloader.instance.Show();
      Preloader.instance.SetDialogInactive();
    }
    StartLoadGame();
  }

  /// <summary>
  /// Queues the startup sequences. Every queued step calls onSequenceEnd on each of its branches,
  /// either directly or from a dialog's closed callback or a service completion.
  /// </summary>
  private void OnGameBootstrap()
  {
    NotificationManager.instance.Initialize();
    HudManager.instance.Initialize();
    BadgeNotificationService.instance.Setup();

    // First start, in queue order: an optional TOS dialog, the new-season dialog with the HUD
    // hidden, a black overlay with the intro plot point for permanent content, and then the season
    // intro overlay or the start screen directly.
    if (UserData.current.isFirstStart)
    {
      SeasonService.instance.UpdateSeason();
      UserData.current.UpdateStartingCashOnSeasonChanged();
      GoalService.instance.UpdateGoals();
      ScreenManager.instance.Initialize();
      if (DataManager.instance.coreConfigurationData.showExplicitTOSDialog)
        SequenceService.instance.QueueSequence(onSequenceEnd => ScreenManager.instance.ShowDialogSync<TOSDialog>("TOSDialog", false, true, dialog =>
        {
          // The last argument is a condition that is true only while no intro sequence is active.
          dialog.Setup(DataManager.instance.coreConfigurationData.tosDialogCharacter1, DataManager.instance.coreConfigurationData.tosDialogCharacter2, () => !_introSequenceActive);
          dialog.onAccept += () => dialog.Close();
          dialog.onClosed += tosDialog =>
          {
            onSequenceEnd();
          };
        }));
      SequenceService.instance.QueueSequence(onSequenceEnd =>
      {
        HudManager.instance.HideTopHud();
        HudManager.instance.HideBottomHud();
        ScreenManager.instance.ShowDialogSync<NewSeasonDialog>("NewSeasonDialog", false, false, dialog =>
        {
          dialog.Show(SeasonService.instance.currentSeasonData);
          dialog.onClosed += newSeasonDialog =>
          {
            onSequenceEnd();
          };
        });
      });
      SequenceService.instance.QueueSequence(onSequenceEnd =>
      {
        ScreenManager.instance.ShowOverlay(Color.black);
        // Only permanent content shows the intro plot point. Other content modes end this step at
        // once, leaving the black overlay for the next step to hide.
        if (UserData.current.contentMode == UserData.Content.Permanent)
        {
                    PlotPointDialog.ShowPlotPointSequence(intro, null, () =>
            {
              _introPlotPoint.Unload();
              onSequenceEnd();
            });
        }
                else
                {
          onSequenceEnd();
                }
      });
      SequenceService.instance.QueueSequence(onSequenceEnd =>
      {
        if (SeasonService.instance.currentSeasonData.introPlotPointSequenceData != null)
        {
          // The first callback reveals the start screen and HUD; the second finishes first start
          // by queueing a trade, clearing isFirstStart, sending the firstStart event and unloading
          // the intro data.
          PlotPointDialog.ShowOverlaySequence(SeasonService.instance.currentSeasonData.introPlotPointSequenceData, () =>
          {
            ScreenManager.instance.ShowScreen(_startScreen);
            HudManager.instance.ShowTopHud(true);
            HudManager.instance.ShowBottomHud(true);
            ScreenManager.instance.HideOverlay();
          }, () =>
          {
            TradeService.instance.QueueForTrade(false);
            UserData.current.isFirstStart = false;
            Mentor.Instance.SendEvent(new TPBActionEvent("firstStart", "main"));
            SeasonService.instance.currentSeasonData.UnloadIntroSequence();
            onSequenceEnd();
          });
        }
        else
        {
          ScreenManager.instance.ShowScreen(_startScreen);
          HudManager.instance.ShowTopHud(true);
          HudManager.instance.ShowBottomHud(true);
          ScreenManager.instance.HideOverlay();
          TradeService.instance.QueueForTrade(false);
          UserData.current.isFirstStart = false;
          Mentor.Instance.SendEvent(new TPBActionEvent("firstStart", "main"));
          onSequenceEnd();
        }
      });
    }
    else
    {
      // Returning player: TOS when the stored version requires it, then season update and start
      // screen, then forced news, then at most one tutorial.
      ScreenManager.instance.Initialize();
      bool flag = UserData.current.ShouldViewTos(DataManager.instance.coreConfigurationData.tosVersion);
      if (flag)
        SequenceService.instance.QueueSequence(onSequenceEnd => ScreenManager.instance.ShowDialogSync<TOSDialog>("TOSDialog", false, true, dialog =>
        {
          dialog.Setup(DataManager.instance.coreConfigurationData.tosDialogCharacter1, DataManager.instance.coreConfigurationData.tosDialogCharacter2, () => !_introSequenceActive);
          dialog.onAccept += () => dialog.Close();
          dialog.onClosed += tosDialog => onSequenceEnd();
        }));
      SequenceService.instance.QueueSequence(onSequenceEnd =>
      {
        SeasonService.instance.UpdateSeason();
        GoalService.instance.UpdateGoals();
        ScreenManager.instance.ShowScreen(_startScreen);
        // True only when the save came from the device while a game-services ID exists and the
        // store is set to load by that ID. For example, DEVICE plus a non-empty ID plus the flag
        // set shows the dialog; any one of them false skips it.
        bool gameServicesDisconnected = _remoteUserLoadMethod == LoadMethod.DEVICE;
        gameServicesDisconnected &= !string.IsNullOrEmpty(GenericStore.instance.gameServicesID);
        gameServicesDisconnected &= GenericStore.instance.loadDataUsingGameServiceID;
        if (gameServicesDisconnected)
        {
          PlatformSyncService.instance.SetConnectionStatus(false);
          ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, dialog =>
          {
            string title = DataManager.instance.uiLocalizationSettings.gameServicesDisconnectedTitle.GetLocalized();
            string okLabel = DataManager.instance.uiLocalizationSettings.okButton.GetLocalized();
            string content = DataManager.instance.uiLocalizationSettings.gameServicesDisconnectedContent.GetLocalized();
            dialog.Initialize(title, content, okLabel, null, null, false);
            // After marking sync disconnected, signs out the local game-services user; the result
            // is ignored.
            NPBinding.GameServices.LocalUser.SignOut((success, errorMessage) =>
            {
            });
          });
        }
        // An active finale boss timer resumes the fight and skips the welcome-back and
        // game-services login.
        bool isSecondsRemaining = UserData.current.finaleBossState.IsSecondsRemaining();
        if (isSecondsRemaining)
        {
          SeasonService.instance.ResumeBossFight();
          onSequenceEnd();
        }
        else
        {
          // Time away is startTime minus lastStartTime. The login coroutine runs after the
          // welcome-back flow reports back and then ends the sequence.
          TimeSpan timeAway = UserData.current.startTime - UserData.current.lastStartTime;
          ScreenManager.instance.CheckWelcomeBack(timeAway, previousDialog =>
          {
            StartCoroutine(ScreenManager.instance.LoginToGameServicesIfNeeded(onSequenceEnd));
          });
        }
      });
      SequenceService.instance.QueueSequence(onSequenceEnd =>
      {
        NewsService.instance.GetNewsAndShowForced(onSequenceEnd);
      });
      QueueOnStartUpTutorials();
    }
    // When remote saves are blocked while loading by game-service ID, the player is offered a
    // restart as soon as a connection is available: now if already connected, otherwise on the
    // next status update.
    if (GenericStore.instance.blockRemoteDataSave && GenericStore.instance.loadDataUsingGameServiceID)
    {
      if (ConnectionTester.isConnected)
        HandleConnectionStatusUpdate(true);
      else
        ConnectionTester.OnConnectionStatusUpdate += HandleConnectionStatusUpdate;
    }
  }

    /// <summary>
    /// Queues at most one tutorial: costume if unseen, otherwise shards if unseen, otherwise none.
    /// Either one is skipped while a finale boss timer is running.
    /// </summary>
    private void QueueOnStartUpTutorials()
  {
    bool hasSeenCostumeFtue = UserData.current.hasSeenCostumeFTUE;
    bool hasSeenShardsFtue = UserData.current.hasSeenShardsFTUE;
    if (!hasSeenCostumeFtue)
    {
      SequenceService.instance.QueueSequence(onSequenceEnd =>
      {
        bool isSecondsRemaining = UserData.current.finaleBossState.IsSecondsRemaining();
        if (!isSecondsRemaining)
          SeasonService.instance.TryRunCostumeFTUE(onSequenceEnd);
        else
          onSequenceEnd();
      });
    }
    else
    {
      if (hasSeenShardsFtue)
        return;
      SequenceService.instance.QueueSequence(onSequenceEnd =>
      {
        bool isSecondsRemaining = UserData.current.finaleBossState.IsSecondsRemaining();
        if (!isSecondsRemaining)
          SeasonService.instance.TryRunShardsFTUE(onSequenceEnd);
        else
          onSequenceEnd();
      });
    }
  }

  /// <summary>
  /// Disconnected updates are ignored. The first connected update unsubscribes, so the restart
  /// prompt appears once, and "yes" runs the queued ResetGame.
  /// </summary>
  private void HandleConnectionStatusUpdate(bool isConnected)
  {
    if (!isConnected)
      return;
    ConnectionTester.OnConnectionStatusUpdate -= HandleConnectionStatusUpdate;
    ScreenManager.instance.ShowDialogAsync<YesNoDialog>("YesNoDialog", true, false, dialog =>
    {
      string title = UILocalizationSettings.main.restartPromptTitle.GetLocalized();
      string description = UILocalizationSettings.main.restartPromptDescription.GetLocalized();
      string yesLabel = UILocalizationSettings.main.restartPromptYesLabel.GetLocalized();
      string noLabel = UILocalizationSettings.main.restartPromptNoLabel.GetLocalized();
      dialog.Initialize(title, description, yesLabel, noLabel, () =>
      {
        instance.ResetGame();
      }, null);
    });
  }

  /// <summary>
  /// Overwrites the id inside each event's "user" table with the current store uid just before the
  /// event is sent.
  /// </summary>
  private void OnBeforeSendMentorEvent(Hashtable eventData)
  {
    ((Hashtable) eventData["user"])["id"] = GenericStore.instance.uid;
  }

  /// <summary>
  /// On first receipt, registers the override handler and waits for the user before sending the A/B
  /// test event. If "uid" cannot be read, the exception is caught and no coroutine starts.
  /// </summary>
  private void OnUserDataReceived(JsonData jsonData)
  {
    if (_userDataReceived)
      return;
    _userDataReceived = true;
    BackendServiceCallManager.instance.AddAuxiliaryDataHandler("backendDataOverride", OnUserDataOverride);
    try
    {
      string uid = jsonData["uid"].ToString();
      StartCoroutine(WaitForLoadedUser(uid));
    }
    catch(Exception)
    {
    }
  }

  /// <summary>
  /// Parses the payload text as a bool. "true" gives true, and anything unparseable leaves false.
  /// </summary>
  private void OnPurchasedDataReceived(JsonData jsonData)
  {
    if (_purchaseDataReceived)
      return;
    _purchaseDataReceived = true;
    bool outValue = false;
    bool.TryParse(jsonData.ToString(), out outValue);
    StartCoroutine(WaitForLoadedUser(outValue));
  }

  /// <summary>
  /// Only string payloads count as an override. Saving is blocked at once so the current state is
  /// not written before the player restarts.
  /// </summary>
  private void OnUserDataOverride(JsonData jsonData)
  {
    if (jsonData == null || !jsonData.IsString)
      return;
    settings.blockSaving = true;
    StartCoroutine(ShowOverrideDialog());
  }

  /// <summary>
  /// Waits for the scene, ScreenManager and DataManager, then shows a dialog over a black overlay
  /// whose only button quits the application.
  /// </summary>
  private IEnumerator ShowOverrideDialog()
  {
    while (!isSceneLoaded || !ScreenManager.instance || !DataManager.instance.isInitialized)
      yield return null;
    ScreenManager.instance.ShowDialogSync<BasicDialog>("BasicDialog", true, false, dialog =>
    {
      ScreenManager.instance.ShowOverlay(Color.black);
      dialog.Initialize("Reset!", "Your data has been transferred or reset! Restart the game to continue!", "OK!", null, Application.Quit, true);
    });
  }

  /// <summary>
  /// Checks once a second until the user is assigned, then lets Mentor send the events held back in
  /// SetupMentor.
  /// </summary>
  private IEnumerator WaitForLoadedUser(string uid)
  {
    while (true)
    {
      yield return new WaitForSeconds(1f);
      if (user != null)
        break;
    }
    Mentor.Instance.deferSendingEvents = false;
    StartCoroutine(TrySendABTestEvent(uid));
  }

  /// <summary>
  /// Uses the same once-a-second wait, so the purchase flag is applied only once the user object
  /// exists.
  /// </summary>
  private IEnumerator WaitForLoadedUser(bool purchased)
  {
    while (true)
    {
      yield return new WaitForSeconds(1f);
      if (user != null)
        break;
    }
    user.SetPurchased(purchased);
  }

  /// <summary>
  /// Waits for DataManager because the configured test name is read from its store configuration.
  /// </summary>
  private IEnumerator TrySendABTestEvent(string uid)
  {
    yield return new WaitUntil(() =>
    {
      if (DataManager.instance != null)
        return DataManager.instance.isInitialized;
      return false;
    });
    long num;
    // Assigns a group only once, from uid parity: "1234" gives "B" and "1235" gives "A". A
    // non-numeric uid leaves the group empty, and no event is sent.
    if (string.IsNullOrEmpty(user.userData.hashCoinsTestGroup) && long.TryParse(uid, out num))
    {
      string str = num % 2L == 0L ? "B" : "A";
      user.userData.hashCoinsTestGroup = str;
    }
    if (!string.IsNullOrEmpty(user.userData.hashCoinsTestGroup))
    {
      string hashCoinsTestName = user.userData.hashCoinsTestName;
      string hashCoinsAbTestName = DataManager.instance.storeConfigurationData.hashCoinsAbTestName;
      // The event is sent only when a test name is configured and differs from the stored one. The
      // new name is stored, so each change is reported once.
      if (!string.IsNullOrEmpty(hashCoinsAbTestName) && hashCoinsTestName != hashCoinsAbTestName)
      {
        user.userData.hashCoinsTestName = hashCoinsAbTestName;
        ABTestEvent mentorEvent = new ABTestEvent(user.userData.hashCoinsTestName, user.userData.hashCoinsTestGroup);
        Mentor.Instance.SendEvent(mentorEvent);
      }
    }
  }

  public void RegisterEventDatesFromBackend(DateTime startTime, DateTime endTime)
  {
    _eventStartTimeFromBackend = startTime;
    _eventEndTimeFromBackend = endTime;
  }

  /// <summary>
  /// Clamps hours to zero or more and minutes to 0–59. For example, 2 hours and 30 minutes give
  /// 7200 + 1800 = 9000 seconds for the per-second simulators and a TimeSpan of 2:30 for the rest.
  /// </summary>
  public void SimulateTime(int hours, int minutes)
  {
    hours = Math.Max(hours, 0);
    minutes = Math.Max(minutes, 0);
    minutes = Math.Min(minutes, 59);
    int seconds = (hours*3600) + (minutes*60);
    // Cleared before the businesses simulate, so the welcome-back check only sees cash earned in
    // this simulated span.
    BaseGameController.instance.user.userData.cashWhileAway = 0.0;
    foreach (Business business in BaseGameController.instance.user.userData.businesses)
      business.SimulateTime(seconds);
    RepeaterUtilities.SimulateTime(seconds);
    DataManager.instance.adBonusData.AdBonusSimulateTime(seconds);
    BaseGameController.instance.user.userData.UpdateAdBonus();
    TimeSpan elapsedTime = new TimeSpan(hours, minutes, 0);
    ScreenManager.instance.CheckWelcomeBack(elapsedTime);
    // DateTime.MinValue marks an unset timestamp, so only set times are moved back by the elapsed
    // span, and the store and trade timers are refreshed only when moved.
    if (UserData.current.lastCrateCollectTime != DateTime.MinValue)
      UserData.current.lastCrateCollectTime =
        UserData.current.lastCrateCollectTime.SafeSubtract(elapsedTime);
    if (UserData.current.storeState.lastStoreResetTime != DateTime.MinValue)
    {
      UserData.current.storeState.lastStoreResetTime =
        UserData.current.storeState.lastStoreResetTime.SafeSubtract(elapsedTime);
      UserData.current.storeState.Refresh();
    }
    if (UserData.current.tradeState.tradeSpawnTime != DateTime.MinValue)
    {
      UserData.current.tradeState.tradeSpawnTime =
        UserData.current.tradeState.tradeSpawnTime.SafeSubtract(elapsedTime);
      TradeService.instance.UpdateTradeTimers();
    }
    PromoService.instance.SimulateTime(elapsedTime);
    EventService.main.SimulateTime(elapsedTime);
    ScreenManager.instance.mapScreen.liquorAdController.SimulateTime(seconds);
    UserData.current.eventSummaryState.SimulateTime(elapsedTime);

  }

  /// <summary>
  /// Does nothing until startup is finished. On pause it ends the session and notifies listeners at
  /// once.
  /// </summary>
  private void OnApplicationPause(bool paused)
  {
    if (!isInitialized)
      return;
    if (paused)
    {
      Mentor.Instance.SendEvent(new SessionEndEvent(string.Empty, string.Empty, "Lost Focus"));
      InvokeOnApplicationPause(paused);
    }
    else
    {
      Mentor.Instance.SendEvent(new SessionBeginEvent());
      // On resume, Facebook is reactivated, initializing it first if needed, and friends are
      // re-requested with empty callbacks when logged in.
      if (FB.IsInitialized)
      {
        FB.ActivateApp();
        if (FB.IsLoggedIn)
          FacebookConnectService.instance.RequestFacebookFriends(delegate
          {
          }, delegate
          {
          });
      }
      else{
        FB.Init(delegate
                {
                    FB.ActivateApp();
                    if (FB.IsLoggedIn )
                    {
                        FacebookConnectService.instance.RequestFacebookFriends(delegate
                                                                               {
                        }, delegate
                        {
                        });
                    }
                });
        }
      // Resume listeners are notified only when TimerService exists and the pause was not
      // extended. An extended pause sends a time-skip event, blocks saving and shows an error
      // dialog with its button hidden.
      if ((bool) TimerService.instance)
      {
        if (!TimerService.instance.ExtendedPauseDuration())
        {
          TimerService.instance.ForceUpdateNow();
          InvokeOnApplicationPause(paused);
        }
        else
        {
          Mentor.Instance.SendEvent(new TPBActionEvent("System Time Skip", "GameController.OnApplicationPause"));
          settings.blockSaving = true;
          ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, dialog =>
          {
            ScreenManager.instance.ShowOverlay(Color.black);
            string title = DataManager.instance.uiLocalizationSettings.error.GetLocalized();
            string content = DataManager.instance.uiLocalizationSettings.reloadGame.GetLocalized();
            dialog.Initialize(title, content, string.Empty, null, null, true);
            dialog.GetComponentInChildren<Button>().gameObject.SetActive(false);
          });
        }
      }
    }
  }

  /// <summary>
  /// Quit listeners are always notified; the user is deactivated only after startup has finished.
  /// </summary>
  private void OnApplicationQuit()
  {
    InvokeOnApplicationQuit();
    if (!isInitialized)
      return;
    user.Deactivate();
  }

  public override string GetZenDeskUrl()
  {
    // "editor" in the editor, otherwise "android" or "ios" for those platforms and an empty string
    // for any other.
    string platform = !Application.isEditor ? (Application.platform != RuntimePlatform.Android ? (Application.platform != RuntimePlatform.IPhonePlayer ? string.Empty : "ios") : "android") : "editor";
    string str1 = string.Empty + "deviceModel=" + WWW.EscapeURL(SystemInfo.deviceModel) + "&" + "deviceOS=" + WWW.EscapeURL(SystemInfo.operatingSystem) + "&" + "version=" + WWW.EscapeURL(Application.version) + "&" + "platformId=" + WWW.EscapeURL(BaseGameController.instance.user.playerId) + "&" + "platform=" + WWW.EscapeURL(platform);
    string gameServicesId = GenericStore.instance.gameServicesID;
    // A non-empty game-services ID adds a gameServiceId parameter. Purchasers get "&mvp=yes" on
    // either path, appended to the configured root URL.
    if (gameServicesId != null)
    {
      if (!string.IsNullOrEmpty(gameServicesId))
      {
        string str2 = str1 + "&gameServiceId=" + WWW.EscapeURL(gameServicesId);
        if (BaseGameController.instance.user.purchased)
          str2 += "&mvp=yes";
        return DataManager.instance.coreConfigurationData.zenDeskRootUrl + str2;
      }
    }
    if (BaseGameController.instance.user.purchased)
      str1 += "&mvp=yes";
    return DataManager.instance.coreConfigurationData.zenDeskRootUrl + str1;
  }

  /// <summary>
  /// True only when no dialog is loading or open and no character presentation, reveal, plot point,
  /// off-season dialog, map sparkle, active or delayed sequence, or dimmed screen is in progress.
  /// </summary>
  public bool IsInNeutralGameplayState()
  {
    return !ScreenManager.instance.isLoadingAsyncDialog && !ScreenManager.instance.isDialogOpen && (!ScreenManager.instance.inNewCharacterPresentation && !ScreenManager.instance.inCharacterRevealSequence) && (!ScreenManager.instance.inCharacterPlotPoint && !ScreenManager.instance.inOffSeasonDialog && (!ScreenManager.instance.mapScreen.characterSparkleActive && !ScreenManager.instance.mapScreen.BusinessSparkleSequenceActive()) && (!SequenceService.instance.isSequenceActive && !SequenceService.instance.delaySequence && !DimScreen.IsActive()));
  }
}
