/*
 * Holds backend connection settings as a ScriptableObject asset: root URIs per platform and
 * environment, one route string per endpoint, and switches that let non-production builds spoof or
 * force-fail service calls. The shared instance is loaded lazily from Resources through main.
 * rootUri first picks an EnvironmentUri by platform, and that struct then picks a URI by
 * environment; for stage it chooses among several servers using
 * ManifestInfoHelper.stageServerIndex. Spoofed responses and extra parameters are looked up by
 * route key from lists edited in the Inspector.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

[CreateAssetMenu(fileName = "BackendSettings", menuName = "Settings/Backend")]

public class BackendServiceCallConfiguration : ScriptableObject
{
    /// <summary>
    /// The path is relative to a Resources folder and leaves out the file extension, as
    /// Resources.Load requires.
    /// </summary>
    private const string BACKEND_CONFIG_RESOURCE_PATH = "Data/Settings/BackendSettings";
    private static BackendServiceCallConfiguration _main = null;

    public static BackendServiceCallConfiguration main
    {
        get
        {
            // The asset is loaded on first access and then cached. If loading returns null, this
            // check fails again next time, so a missing asset is retried on every access and main
            // keeps returning null.
            if (_main == null)
            {
                _main = Resources.Load<BackendServiceCallConfiguration>(BACKEND_CONFIG_RESOURCE_PATH);
            }

            return _main;
        }
    }

    /// <summary>
    /// One EnvironmentUri per platform, each holding its own dev, stage and prod roots.
    /// </summary>
    [SerializeField]
    private EnvironmentUri _mobileUri;

    [SerializeField]
    private EnvironmentUri _steamUri;

    [SerializeField]
    private EnvironmentUri _gameroomUri;

    /// <summary>
    /// Root uri for the current platform and environment.
    /// </summary>
    public string rootUri
    {
        get
        {
            string rootUri = string.Empty;
            // Platform flags are tested in a fixed order, so if several were true, Steam wins over
            // Gameroom and Gameroom wins over mobile. With none true, the getter logs an error and
            // returns an empty string.
            if (PlatformUtility.isSteam)
            {
                rootUri = _steamUri.rootUri;
            }
            else if (PlatformUtility.isFacebookGameroom)
            {
                rootUri = _gameroomUri.rootUri;
            }
            else if (PlatformUtility.isMobile)
            {
                rootUri = _mobileUri.rootUri;
            }
            else
            {
                Debug.LogErrorFormat("No Uri available for platform");
            }

            return rootUri;
        }
    }

    /// <summary>
    /// These keys are private and have no SerializeField attribute, so Unity does not store them in
    /// the asset. Their values come only from these initializers.
    /// </summary>
    private string _secretKey_DEV = "YOUR_DEV_SECRET_KEY";
    private string _secretKey_STAGE = "YOUR_STAGE_SECRET_KEY";
    private string _secretKey_PROD = "YOUR_PROD_SECRET_KEY";
    public string secretKey
    {
        get
        {
            string secretKey = string.Empty;
            // Uses the same dev, then stage, then prod order as EnvironmentUri.rootUri. An
            // environment that matches none of them yields an empty key after the error log.
            if (PlatformUtility.isDev)
            {
                secretKey = _secretKey_DEV;
            }
            else if (PlatformUtility.isStage)
            {
                secretKey = _secretKey_STAGE;
            }
            else if (PlatformUtility.isProd)
            {
                secretKey = _secretKey_PROD;
            }
            else
            {
                Debug.LogErrorFormat("No SecretKey available for environment");
            }

            return secretKey;
        }
    }

    /// <summary>
    /// The route strings below are set per asset in the Inspector and exposed read-only; Header
    /// only groups them visually.
    /// </summary>
    [Header("Endpoints - Shared")]
    [SerializeField]
    private string _loadUserDataRoute;
    public string loadUserDataRoute
    {
        get { return _loadUserDataRoute; }
    }

    [SerializeField]
    private string _saveUserDataRoute;

    public string saveUserDataRoute
    {
        get { return _saveUserDataRoute; }
    }

    [SerializeField]
    private string _loadGameSettingsRoute;

    public string loadGameSettingsRoute
    {
        get { return _loadGameSettingsRoute; }
    }

    [SerializeField]
    private string _verifyReceiptRoute;

    public string verifyReceiptRoute
    {
        get { return _verifyReceiptRoute; }
    }

    [SerializeField]
    private string _getAssetVersionRoute;

    public string getAssetVersionRoute
    {
        get { return _getAssetVersionRoute; }
    }

    [SerializeField]
    private string _getEventDataRoute;

    public string getEventDataRoute
    {
        get { return _getEventDataRoute; }
    }

    [SerializeField]
    private string _getEventTeaserRoute;

    public string getEventTeaserRoute
    {
        get { return _getEventTeaserRoute; }
    }

    [SerializeField]
    private string _getServerTimeRoute;

    public string getServerTimeRoute
    {
        get { return _getServerTimeRoute; }
    }

    [SerializeField]
    private string _getFriendsListRoute;

    public string getFriendsListRoute
    {
        get { return _getFriendsListRoute; }
    }

    [SerializeField]
    private string _getNonFriendsLeaderboardRoute;

    public string getNonFriendsLeaderboardRoute
    {
        get { return _getNonFriendsLeaderboardRoute; }
    }

    [SerializeField]
    private string _getLatestLeaderboardRoute;

    public string getLatestLeaderboardRoute
    {
        get { return _getLatestLeaderboardRoute; }
    }

    [SerializeField]
    private string _getEndOfEventLeaderboardRoute;

    public string getEndOfEventLeaderboardRoute
    {
        get { return _getEndOfEventLeaderboardRoute; }
    }

    [SerializeField]
    private string _addGameServicesID;

    public string addGameServicesID
    {
        get { return _addGameServicesID; }
    }

    [SerializeField]
    private string _updateGameServiceIdUser;

    public string updateGameServiceIdUser
    {
        get { return _updateGameServiceIdUser; }
    }

    [SerializeField]
    private string _getGameServiceDetails;

    public string getGameServiceDetails
    {
        get { return _getGameServiceDetails; }
    }

    [SerializeField]
    private string _getOfferWallMapScreenRoute;

    public string getOfferWallMapScreenRoute
    {
        get { return _getOfferWallMapScreenRoute; }
    }

	[SerializeField]
	private string _getGlobalPromoRoute;

	public string getGlobalPromoRoute
	{
		get { return _getGlobalPromoRoute; }
	}
    
    [SerializeField]
    private string _getUsername;

    public string getUsername
    {
        get { return _getUsername; }
    }

    [SerializeField]
    private string _getFeatureSettings;

    public string getFeatureSettings
    {
        get { return _getFeatureSettings; }
    }

    [SerializeField]
    private string _getNews;

    public string getNews
    {
        get { return _getNews; }
    }
    
    [SerializeField]
    private string _saveUserIdentification;

    public string saveUserIdentification
    {
        get { return _saveUserIdentification; }
    }

    /// <summary>
    /// Steam-specific endpoints, grouped under their own Inspector header. Like the shared ones,
    /// they are plain strings with read-only accessors.
    /// </summary>
    [Header("Endpoints - Steam")]
    [SerializeField]
    private string _steamGetUserInfo;

    public string steamGetUserInfo
    {
        get { return _steamGetUserInfo; }
    }

    [SerializeField]
    private string _steamGetAssetPrices;

    public string steamGetAssetPrices
    {
        get { return _steamGetAssetPrices; }
    }

    [SerializeField]
    private string _steamInitTxn;

    public string steamInitTxn
    {
        get { return _steamInitTxn; }
    }

    [SerializeField]
    private string _steamFinalizeTxn;

    public string steamFinalizeTxn
    {
        get { return _steamFinalizeTxn; }
    }

    /// <summary>
    /// Spoofs all service calls using lists defined below
    /// </summary>
    [Header("Spoof Service")]
    [SerializeField]
    private bool _spoofServiceCalls = false;
    /// <summary>
    /// Spoofing needs both the serialized flag and a non-production environment, so a prod build
    /// never spoofs, even if the asset was saved with the flag on.
    /// </summary>
    public bool spoofServiceCalls
    {
        get { return !PlatformUtility.isProd && _spoofServiceCalls; }
    }

    /// <summary>
    /// Override the error to inspect error state
    /// for service calls
    /// </summary>
    [SerializeField]
    private bool _forceFailServiceCalls = false;
    public bool forceFailServiceCalls
    {
        get
        {
            // The editor check comes first, so in the editor the serialized field decides even
            // when the environment reports prod.
            if (PlatformUtility.isEditor)
            {
                return _forceFailServiceCalls;
            }

            if (PlatformUtility.isProd)
            {
                return false;
            }

            // Outside the editor and prod, the switch is kept in PlayerPrefs under
            // FORCE_FAIL_SERVICE_CALLS. A value of 1 means on, and any other or missing value
            // means off, so the switch can be toggled on a device and kept across sessions.
            return PlayerPrefs.GetInt("FORCE_FAIL_SERVICE_CALLS", 0) == 1;
        }
        set
        {
            // The setter mirrors the getter: in the editor it writes the asset field, other
            // non-prod builds write to PlayerPrefs, and in prod the value is dropped.
            if (PlatformUtility.isEditor)
            {
                _forceFailServiceCalls = value;
            }
            else if (!PlatformUtility.isProd)
            {
                PlayerPrefs.SetInt("FORCE_FAIL_SERVICE_CALLS", value ? 1 : 0);
            }
        }
    }

    [SerializeField]
    private List<SpoofedServiceCall> _spoofedServiceCalls = new List<SpoofedServiceCall>();
    /// <summary>
    /// List.Find returns the first entry whose route key matches, so later entries with a duplicate
    /// key are ignored. With no match it returns null, which callers must handle.
    /// </summary>
    public SpoofedServiceCall GetSpoofedResponse(string serviceRoute)
    {
        SpoofedServiceCall spoofedServiceCall = _spoofedServiceCalls.Find((SpoofedServiceCall match) => { return match.serviceRouteKey == serviceRoute; });
        return spoofedServiceCall;
    }

    [SerializeField]
    private List<SpoofedAdditionalParameters> _spoofedAdditionalArguments = new List<SpoofedAdditionalParameters>();
    /// <summary>
    /// Unlike GetSpoofedResponse, a missing route gives an empty dictionary rather than null.
    /// </summary>
    public Dictionary<string, string> GetSpoofedAdditionalParameters(string serviceRoute)
    {
        SpoofedAdditionalParameters spoofedParams = _spoofedAdditionalArguments.Find((SpoofedAdditionalParameters match) => { return match.serviceRouteKey == serviceRoute; });
        return spoofedParams != null ? spoofedParams.GetReponse() : new Dictionary<string, string>();
    }


    /// <summary>
    /// One Inspector entry that pairs a route key with a success flag, error details and response
    /// key-value pairs.
    /// </summary>
    [System.Serializable]
    public class SpoofedServiceCall
    {
        [SerializeField]
        private string _serviceRouteKey = string.Empty;
        public string serviceRouteKey { get { return _serviceRouteKey; } }

        [SerializeField]
        private bool _success = true;
        public bool success { get { return _success; } }

        [System.Serializable]
        public class Error
        {
            [SerializeField]
            private BackendError.BackendErrorTypeKey _type;
            public BackendError.BackendErrorTypeKey type { get { return _type; } }

            [SerializeField]
            private string _message = string.Empty;
            public string message { get { return _message; } }

            /// <summary>
            /// The private constructor stops other code from creating an Error, so its fields are
            /// only filled from serialized data.
            /// </summary>
            private Error() { }
        }

        [SerializeField]
        private Error _error;
        public Error error { get { return _error; } }

        [SerializeField]
        private List<KeyValue> _response = new List<KeyValue>();
        /// <summary>
        /// Builds a fresh dictionary on each call. Dictionary.Add throws ArgumentException on a
        /// repeated key, so two list items with the same key make this call fail rather than
        /// overwrite.
        /// </summary>
        public Dictionary<string, string> GetReponse()
        {
            Dictionary<string, string> dictResponse = new Dictionary<string, string>(_response.Count);
            foreach (KeyValue kvp in _response)
            {
                dictResponse.Add(kvp.key, kvp.value);
            }
            return dictResponse;
        }
    }

    /// <summary>
    /// This class is private, so its entries are reached only through
    /// GetSpoofedAdditionalParameters, which returns their arguments as a dictionary.
    /// </summary>
    [System.Serializable]
    private class SpoofedAdditionalParameters
    {
        [SerializeField]
        private string _serviceRouteKey = string.Empty;
        public string serviceRouteKey { get { return _serviceRouteKey; } }

        [SerializeField]
        private List<KeyValue> _arguments = new List<KeyValue>();

        /// <summary>
        /// Same conversion as SpoofedServiceCall.GetReponse, and it throws in the same way on
        /// duplicate keys.
        /// </summary>
        public Dictionary<string, string> GetReponse()
        {
            Dictionary<string, string> dictResponse = new Dictionary<string, string>(_arguments.Count);
            foreach (KeyValue kvp in _arguments)
            {
                dictResponse.Add(kvp.key, kvp.value);
            }
            return dictResponse;
        }
    }

    /// <summary>
    /// A serializable key-value pair, needed because Unity cannot serialize a Dictionary field
    /// directly. Keys and values that are never set default to empty strings.
    /// </summary>
    [System.Serializable]
    private class KeyValue
    {
        [SerializeField]
        private string _key = string.Empty;
        public string key { get { return _key; } }

        [SerializeField]
        private string _value = string.Empty;
        public string value { get { return _value; } }
    }

    [System.Serializable]
    private struct EnvironmentUri
    {
        [SerializeField]
        private string _rootUri_DEV;
        /// <summary>
        /// Stage is an array so that several stage servers can be listed and one picked by index at
        /// runtime.
        /// </summary>
        [SerializeField]
        private string[] _rootUri_STAGE;
        [SerializeField]
        private string _rootUri_PROD;

        public string rootUri 
        { 
            get 
            { 
                string rootUri = string.Empty;

                if (PlatformUtility.isDev)
                {
                    rootUri = _rootUri_DEV;
                }
                else if (PlatformUtility.isStage)
                {
                    int stageIndex = ManifestInfoHelper.stageServerIndex;
                    // Out-of-range indexes fall back to 0. With three stage URIs, an index of 5 or
                    // -1 both become 0 and log a warning.
                    if (stageIndex < 0 || stageIndex > _rootUri_STAGE.Length - 1)
                    {
                        stageIndex = 0;
                        Debug.LogWarning("Stage server index is invalid. Defaulting to first stage server.");
                    }

                    // An empty array also trips the range check above, since Length - 1 is -1. It
                    // then returns an empty string with an error instead of indexing.
                    if (_rootUri_STAGE.Length == 0)
                    {
                        Debug.LogError("No stage urls found.");
                    }
                    else
                    {
                        rootUri = _rootUri_STAGE[stageIndex];
                    }
                }
                else if (PlatformUtility.isProd)
                {
                    rootUri = _rootUri_PROD;
                }
                else
                {
                    Debug.LogErrorFormat("No Uri available for environment");
                }

                return rootUri;
            } 
        }
    }
}
