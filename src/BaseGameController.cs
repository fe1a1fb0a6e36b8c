using System;
using SoltaVex.Core;
using SoltaVex.GenericStore;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Mentor;
using UnityEngine;

/// <summary>
/// What the real game controller and the headless simulator controller share: the one live
/// instance, the loaded user and progressions, the start flags, and the initialized, pause and
/// quit events that the services listen to. The object survives scene loads.
/// </summary>
public class BaseGameController : MonoBehaviour
{
    /// <summary>
    /// Switches changed while the game runs.
    /// </summary>
    [Serializable]
    public class GameSettings
    {
        /// <summary>
        /// While true, no save goes out.
        /// </summary>
        public bool blockSaving;

        public bool showBusinessDebugText;
    }

    /// <summary>
    /// Settings fixed for a build: the push notification app id and the analytics (Mentor) setup.
    /// </summary>
    [Serializable]
    public class BuildSettings
    {
        public string oneSignalAppId = string.Empty;

        public string mentorAppId = string.Empty;
        public string mentorAppSecret = string.Empty;
        public string mentorUrl = string.Empty;
        public bool mentorShowDebugEvents;
        public bool mentorShowEventResponse;
        public bool mentorShowInternalLogs;
        [Range(0f, 1f)]
        public float platformRevenueCutPercent;

        /// <summary>
        /// The analytics setup of the game: a new config each call, marked as a development game
        /// unless this is a PROD build.
        /// </summary>
        public MentorConfig GetMentorConfig()
        {
            MentorConfig config = CreateConfig();
            config.isDevGame = !PlatformUtility.isProd;
            return config;
        }

        /// <summary>
        /// The analytics setup of a simulator run. Its events are never those of a player, so it
        /// always counts as a development game.
        /// </summary>
        public MentorConfig GetSimulatorConfig()
        {
            MentorConfig config = CreateConfig();
            config.isDevGame = true;
            return config;
        }

        private MentorConfig CreateConfig()
        {
            MentorConfig config = new MentorConfig();
            config.appId = mentorAppId;
            config.appSecret = mentorAppSecret;
            config.clientVersion = TrackedBundleVersion.Current.version;
            config.platform = BackendServiceCallManager.platformIdentifier;
            config.url = mentorUrl;
            config.showDebugEvents = mentorShowDebugEvents;
            config.showEventResponse = mentorShowEventResponse;
            config.showInternalLogs = mentorShowInternalLogs;
            config.platformRevenueCutPercent = platformRevenueCutPercent;
            return config;
        }
    }

    private static BaseGameController _instance;

    public static BaseGameController instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// The asset version the backend reported; empty when it could not be asked.
    /// </summary>
    public static string assetVersion = string.Empty;

    [SerializeField]
    private GameSettings _settings = new GameSettings();

    [SerializeField]
    private BuildSettings _buildSettings = new BuildSettings();

    [SerializeField]
    private ResourcesReferenceAudioClip _gameMusicLoop;

    [SerializeField]
    private ResourcesReferenceAudioClip _seasonTitleStinger;

    /// <summary>
    /// The plot point played at the first start of the main game, before the season's own intro.
    /// </summary>
    [SerializeField]
    [WeakReference]
    protected AssetReferencePlotPointSequenceData _introPlotPoint;

    /// <summary>
    /// How the user was loaded (from the device or through the game services id).
    /// </summary>
    protected LoadMethod _remoteUserLoadMethod;

    public event Action onInitialized;

    public event Action<bool> onApplicationPause;

    public event Action onApplicationQuit;

    public User user { get; set; }

    public UserProgressData permanentContentProgression { get; set; }

    public UserProgressData eventContentProgression { get; set; }

    /// <summary>
    /// True once data, user and services are ready and the game has started.
    /// </summary>
    public bool isInitialized { get; set; }

    /// <summary>
    /// Set by the Preloader once the main scene has loaded.
    /// </summary>
    public bool isSceneLoaded { get; set; }

    /// <summary>
    /// Set by the Preloader once the asset bundles are loaded.
    /// </summary>
    public bool areAssetsLoaded { get; set; }

    public GameSettings settings
    {
        get { return _settings; }
    }

    public BuildSettings buildSettings
    {
        get { return _buildSettings; }
    }

    public ResourcesReferenceAudioClip gameMusicLoop
    {
        get { return _gameMusicLoop; }
    }

    public ResourcesReferenceAudioClip seasonTitleStinger
    {
        get { return _seasonTitleStinger; }
    }

    protected PlotPointSequenceData intro
    {
        get { return _introPlotPoint.asset; }
    }

    /// <summary>
    /// The newest controller becomes the instance. It is kept across scene loads, and the main
    /// thread is recorded here for ThreadUtility.
    /// </summary>
    protected virtual void Awake()
    {
        _instance = this;
        DontDestroyOnLoad(gameObject);
        ThreadUtility.Initialize();
    }

    /// <summary>
    /// Puts the shared state back to before the start: no user, nothing loaded, no listeners.
    /// Subclasses run their own reset steps around this.
    /// </summary>
    public virtual void ResetGame()
    {
        user = null;
        permanentContentProgression = null;
        eventContentProgression = null;
        isInitialized = false;
        isSceneLoaded = false;
        areAssetsLoaded = false;
        onInitialized = null;
        onApplicationPause = null;
        onApplicationQuit = null;
    }

    /// <summary>
    /// The support page address from the core configuration.
    /// </summary>
    public virtual string GetZenDeskUrl()
    {
        return DataManager.instance.coreConfigurationData.zenDeskRootUrl;
    }

    protected void InvokeOnInitialized()
    {
        Action handler = onInitialized;
        if (handler != null)
        {
            handler();
        }
    }

    protected void InvokeOnApplicationPause(bool paused)
    {
        Action<bool> handler = onApplicationPause;
        if (handler != null)
        {
            handler(paused);
        }
    }

    protected void InvokeOnApplicationQuit()
    {
        Action handler = onApplicationQuit;
        if (handler != null)
        {
            handler();
        }
    }
}
