/*
 * Holds backend endpoint settings as a Unity asset: a root URI, a key and named routes, each
 * exposed through a read-only property over a serialized field, plus editor-authored spoofed
 * responses and extra parameters keyed by route string. The static main property loads one such
 * asset from Resources on first access and caches it for later calls. Spoofed data is stored as
 * serializable lists of key/value pairs, because Unity does not serialize dictionaries, and is
 * turned into dictionaries on request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Abstract base class for backend service configuration.
/// </summary>
public abstract class BackendServiceCallConfigurationBase : ScriptableObject
{
    /// <summary>
    /// Lazily loads the configuration from the mobile resource path and caches it in _main.
    /// Resources.Load returns null when no asset of a compatible type is found there, and that null
    /// is kept, so every later access tries the load again. Unity's overloaded equality also treats
    /// a destroyed asset as null, which likewise triggers a reload.
    /// </summary>
    public static BackendServiceCallConfigurationBase main
    {
        get
        {
            if (_main == null)
            {
                string path = BACKEND_CONFIG_MOBILE_RESOURCE_PATH;
                _main = Resources.Load<BackendServiceCallConfigurationBase>(path);
            }    
            return _main; 
        }
    }

    /// <summary>
    /// The root URI and the key are both read from the production fields.
    /// </summary>
    public string rootUri { get { return _rootUri_PROD; } }
    public string secretKey { get { return _secretKey_PROD; } }
    public string loadUserDataRoute { get { return _loadUserDataRoute; } }
    public string saveUserDataRoute { get { return _saveUserDataRoute; } }
    public string loadGameSettingsRoute { get { return _loadGameSettingsRoute; } }
    public string verifyReceiptRoute { get { return _verifyReceiptRoute; } }
    public string getAssetVersionRoute { get { return _getAssetVersionRoute; } }
    public string getEventDataRoute { get { return _getEventDataRoute; } }
    public string getEventTeaserRoute { get { return _getEventTeaserRoute; } }
    public string getServerTimeRoute { get { return _getServerTimeRoute; } }
    public string getFriendsListRoute { get { return _getFriendsListRoute; } }
    public string getNonFriendsLeaderboardRoute { get { return _getNonFriendsLeaderboardRoute; } }

    // linking routes
    public string createLinkRoute { get { return _createLinkRoute; } }
    public string useLinkRoute { get { return _useLinkRoute; } }
    public string addGameServicesID { get { return _addGameServicesID; } }
    public string removeGameServicesID { get { return _removeGameServicesID; } }
    public string getLinkDetails { get { return _getLinkDetails; } }
    public string getGameServiceDetails { get { return _getGameServiceDetails; } }

    public string getOfferWallMapScreenRoute { get { return _getOfferWallMapScreenRoute; } }

    public string getGlobalPromoRoute { get { return _getGlobalPromoRoute; } }
  
    public bool spoofServiceCalls { get { return false; } }
    public bool forceFailServiceCalls { get { return false; } set{ } }

    /// <summary>
    /// Cache behind main; stays null until a load finds an asset.
    /// </summary>
    private static BackendServiceCallConfigurationBase _main = null;

    // These a made public by their respective getters. Shalt not change once they have been added here.
    [SerializeField]
    private string _rootUri_DEV = null;
    [SerializeField]
    private string _rootUri_STAGE = null;
    [SerializeField]
    private string _rootUri_PROD = null;
    [SerializeField]
    private string _loadUserDataRoute = null;
    [SerializeField]
    private string _saveUserDataRoute = null;
    [SerializeField]
    private string _loadGameSettingsRoute = null;
    [SerializeField]
    private string _verifyReceiptRoute = null;
    [SerializeField]
    private string _getAssetVersionRoute = null;
    [SerializeField]
    private string _getEventDataRoute = null;
    [SerializeField]
    private string _getEventTeaserRoute = null;
    [SerializeField]
    private string _getServerTimeRoute = null;
    [SerializeField]
    private string _getFriendsListRoute = null;
    [SerializeField]
    private string _getNonFriendsLeaderboardRoute = null;

    // linking routes
    [SerializeField]
    private string _createLinkRoute = null;
    [SerializeField]
    private string _useLinkRoute = null;
    [SerializeField]
    private string _addGameServicesID = null;
    [SerializeField]
    private string _removeGameServicesID = null;
    [SerializeField]
    private string _getLinkDetails = null;
    [SerializeField]
    private string _getGameServiceDetails = null;

    [SerializeField]
    private string _getOfferWallMapScreenRoute = null;

    [SerializeField]
    private string _getGlobalPromoRoute = null;

    [SerializeField]
    private bool _spoofServiceCalls = false;
    [SerializeField]
    private bool _forceFailServiceCalls = false;

    private string _secretKey_DEV = "SECRET_KEY_PLACEHOLDER";
    private string _secretKey_STAGE = "SECRET_KEY_PLACEHOLDER";
    private string _secretKey_PROD = "SECRET_KEY_PROD_PLACEHOLDER";

    /// <summary>
    /// Canned results edited in the inspector; GetSpoofedResponse returns the first entry whose key
    /// equals the requested route.
    /// </summary>
    [SerializeField]
    private List<SpoofedServiceCall> _spoofedServiceCalls = new List<SpoofedServiceCall>();
    /// <summary>
    /// Per-route extra arguments read by GetSpoofedAdditionalParameters; a route with no entry
    /// yields an empty dictionary.
    /// </summary>
    [SerializeField]
    private List<SpoofedAdditionalParameters> _spoofedAdditionalArguments = new List<SpoofedAdditionalParameters>();

    // These must match the enum names in ProjectConstants
    private static string BACKEND_CONFIG_MOBILE_RESOURCE_PATH = "Data/Settings/BackendSettings_Mobile";
    private static string BACKEND_CONFIG_FBGR_RESOURCE_PATH = "Data/Settings/BackendSettings_FBGR";
    private static string BACKEND_CONFIG_STEAM_RESOURCE_PATH = "Data/Settings/BackendSettings_Steam";

    /// <summary>
    /// One canned result for a route: a success flag, an error to report and response fields, kept
    /// as a list of pairs so Unity can serialize them.
    /// </summary>
    [Serializable]
    public class SpoofedServiceCall
    {
        public string serviceRouteKey { get { return _serviceRouteKey; } }
        public bool success { get { return _success; } }
        public Error error { get { return _error; } }

        [SerializeField]
        private Error _error;

        [SerializeField]
        private string _serviceRouteKey = string.Empty;
        [SerializeField]
        private bool _success = true;
        [SerializeField]
        private List<KeyValue> _response = new List<KeyValue>();

        /// <summary>
        /// Copies the serialized pairs into a new dictionary sized to the list count, so callers
        /// can change the result without touching the asset. Dictionary.Add throws
        /// ArgumentException when two entries share a key, so keys must be unique within one entry;
        /// an empty list gives an empty dictionary.
        /// </summary>
        public Dictionary<string, string> GetReponse()
        {
            var response = new Dictionary<string, string>(_response.Count);
            foreach (KeyValue kVP in _response)
            {
                response.Add(kVP.key, kVP.value);
            }
            return response;
        }

        [Serializable]
        public class Error
        {
            public BackendError.BackendErrorTypeKey type { get { return _type; } }
            public string message { get { return _message; } }

            [SerializeField]
            private BackendError.BackendErrorTypeKey _type;
            [SerializeField]
            private string _message = string.Empty;

            /// <summary>
            /// The private constructor stops other code from creating an Error, so its type and
            /// message come only from serialized data.
            /// </summary>
            private Error()
            {
            }
        }
    }

    [Serializable]
    private class SpoofedAdditionalParameters
    {
        public string serviceRouteKey { get { return _serviceRouteKey; } }

        [SerializeField]
        private string _serviceRouteKey = string.Empty;
        [SerializeField]
        private List<KeyValue> _arguments = new List<KeyValue>();

        /// <summary>
        /// Same conversion as SpoofedServiceCall.GetReponse, applied to the argument list;
        /// duplicate keys throw here as well.
        /// </summary>
        public Dictionary<string, string> GetReponse()
        {
            var response = new Dictionary<string, string>(_arguments.Count);
            foreach (KeyValue kVP in _arguments)
            {
                response.Add(kVP.key, kVP.value);
            }
            return response;
        }
    }

    /// <summary>
    /// Serializable pair for authoring dictionary entries in the inspector; key and value both
    /// default to the empty string.
    /// </summary>
    [Serializable]
    private class KeyValue
    {
        public string key { get { return _key; } }
        public string value { get { return _value; } }
        [SerializeField]
        private string _key = string.Empty;

        [SerializeField]
        private string _value = string.Empty;
    }

    /// <summary>
    /// Returns the first entry whose key equals the route under ordinary case-sensitive string
    /// equality, or null when none matches, so callers must check the result for null.
    /// </summary>
    public SpoofedServiceCall GetSpoofedResponse(string serviceRoute)
    {
        SpoofedServiceCall fetchResult = _spoofedServiceCalls.Find((match) => match.serviceRouteKey == serviceRoute);
        return fetchResult;
    }

    public Dictionary<string, string> GetSpoofedAdditionalParameters(string serviceRoute)
    {
        SpoofedAdditionalParameters fetchResult = _spoofedAdditionalArguments.Find((match) => match.serviceRouteKey == serviceRoute);
        // Unlike GetSpoofedResponse this never returns null: a route with no entry yields a fresh
        // empty dictionary.
        return (fetchResult != null) ? fetchResult.GetReponse() : new Dictionary<string, string>();
    }
}
