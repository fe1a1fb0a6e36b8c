/*
 * Sends game-client requests to the backend as HTTP POST forms and passes the JSON replies back to
 * callbacks. Public request methods fill a string dictionary with identity fields. They then go
 * through MakeUserServiceCall or the coroutine path to MakeServiceCall or
 * MakeServiceCallCoroutine, where GetForm adds platform and client version, sorts the fields,
 * encodes selected values and appends an HMAC signature. CompleteServiceCall parses each reply,
 * turns failures into BackendError values or into force-update and session-reset dialogs, and
 * updates the maintenance flag. Session key, uid and game-service settings are read from and
 * written to GenericStore, and server date strings are parsed and formatted here too.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using System;
using System.Security.Cryptography;
using System.IO;
using SoltaVex.ThirdParty.LitJson;
using System.Text;
using SoltaVex.Core;
using SoltaVex.GenericStore;
using SoltaVex.Services.PlayerID;
using SoltaVex.Services.Mentor;
using System.Text.RegularExpressions;
using UnityEngine.Networking;
using Debug = SoltaVex.Core.Debug;

/// <summary>
/// Reached through the lazily built static instance. Reset drops that instance, so the next read of
/// instance builds a fresh object with an empty handler table and a cleared override flag.
/// </summary>
public class BackendServiceCallManager : IResettable
{
    /// <summary>
    /// Set from the error type of every request that reaches CompleteServiceCall, in
    /// UpdateMaintenanceMode. Readers see it through IsInMaintenanceMode, and changes are announced
    /// through onMaintenanceModeChanged.
    /// </summary>
    private bool _isInMaintenanceMode;
    public event Action<bool> onMaintenanceModeChanged;
    public bool IsInMaintenanceMode { get { return _isInMaintenanceMode; } }

    public const string SERVER_TIME_KEY = "serverTime";
    /// <summary>
    /// The one format used both to parse server date strings and to write DateTime values back, so
    /// ParseServerDate and DateTimeToServerTimeString stay in step only while they share this
    /// pattern.
    /// </summary>
    public const string SERVER_DATE_FORMAT = "dd/MM/yyyy HH:mm:ss";
    /// <summary>
    /// When a load-user reply contains this key, LoadLegacyUserData skips the auxiliary handlers.
    /// SaveUserData sends it with OVERRIDE_COMPLETED after SendServerOverrideOnNextSave has been
    /// called.
    /// </summary>
    public const string SERVER_OVERRIDE_KEY = "backendDataOverride";
    public const string OVERRIDE_REQUIRED = "required";
    public const string OVERRIDE_COMPLETED = "completed";
    public const string SESSION_KEY_KEY = "sessionKey";
    public const string PURCHASED_KEY = "purchased";
    public const string USER_KEY = "user";
    public const string UID_KEY = "uid";
    public const string RECEIPT = "receipt";
    /// <summary>
    /// MakeServiceCall and MakeServiceCallCoroutine compare the route string against these two
    /// values to choose one retry and a longer timeout instead of the defaults.
    /// </summary>
    public const string VERIFY_RECEIPT = "verifyReceiptVersionTwo";
    public const string LOAD_USER = "loadUserVersionTwo";
    

    /// <summary>
    /// Raised by SendServerOverrideOnNextSave and cleared only inside the success callback of
    /// SaveUserData. A save that ends in onError leaves it set, so the next save sends the override
    /// key again.
    /// </summary>
    private bool _sendServerOverrideOnNextSave;

    /// <summary>
    /// Used as the platform field whenever GetForm receives no platform, and as the platform in the
    /// default UserAuthenticationData.
    /// </summary>
    public static string platformIdentifier { get { return "android"; } }
    public static string gameServiceName { get { return "playservices"; } }

    /// <summary>
    /// Created on the first read of instance and registered for reset at that moment.
    /// </summary>
    private static BackendServiceCallManager _instance = null;
    public static BackendServiceCallManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new BackendServiceCallManager();
                _instance.RegisterForReset();
            }

            return _instance;
        }
    }

    void IResettable.Reset()
    {
        _instance = null;
    }

    /// <summary>
    /// Maps a top-level reply key to the single handler that receives that key's sub-object when
    /// HandleAuxiliaryData runs.
    /// </summary>
    private Dictionary<string, Action<JsonData>> _auxiliaryDataHandlers = new Dictionary<string, Action<JsonData>>();
    /// <summary>
    /// Names of form fields whose values GetForm passes through EncodeForPHP before adding them.
    /// Every other field goes into the form as given.
    /// </summary>
    private readonly HashSet<string> _phpEncodedKeys = new HashSet<string>();

    private BackendServiceCallManager()
    {
        _phpEncodedKeys.Add("userData");
        _phpEncodedKeys.Add("payload");
        _phpEncodedKeys.Add(USER_KEY);
        _phpEncodedKeys.Add("progress");
        _phpEncodedKeys.Add("event");
        _phpEncodedKeys.Add("identifiers");
        _phpEncodedKeys.Add("countryCode");
        _phpEncodedKeys.Add("deviceModel");
        _phpEncodedKeys.Add("deviceOs");
        _phpEncodedKeys.Add("deviceUa");
        _phpEncodedKeys.Add("kochavaId");
        _phpEncodedKeys.Add("originationIp");
        // The receipt field is encoded only in Android builds; on other platforms its value is
        // added to the form unchanged.
        if (PlatformUtility.isAndroid) {
            _phpEncodedKeys.Add(RECEIPT);
        }
    }

    /// <summary>
    /// The effect lasts until a later SaveUserData reaches its success callback, not just for the
    /// next request sent.
    /// </summary>
    public void SendServerOverrideOnNextSave()
    {
        _sendServerOverrideOnNextSave = true;
    }

    /// <summary>
    /// gameServiceId is empty unless GenericStore is set to load data by game-service ID.
    /// platformId and adId come from PlayerID, and cachedUid is the uid that the last LoadUserData
    /// stored.
    /// </summary>
    public UserAuthenticationData GenerateDefaultUserAuthenticationData() {
        return new UserAuthenticationData() {
            gameServiceName = gameServiceName,
            gameServiceId = GenericStore.instance.loadDataUsingGameServiceID ? GenericStore.instance.gameServicesID : string.Empty,
            adId = PlayerID.GetAdvertisingID(),
            platform = platformIdentifier,
            platformId = PlayerID.GetPlayerID(),
            cachedUid = GenericStore.instance.uid
        };
    }

    public string GetPlatform() {
        string platform = string.Empty;

        // Returns the game-service name when the store loads data by game-service ID and the
        // device platform otherwise. The store flag is read through ThreadUtility.RunOnMainThread,
        // as are the store reads in the getters that follow.
        bool hasAssociatedWithGameServices = ThreadUtility.RunOnMainThread(() => GenericStore.instance.loadDataUsingGameServiceID);
        if (hasAssociatedWithGameServices) {
            platform = gameServiceName;
        } else {
            platform = platformIdentifier;
        }
        return platform;
    }

    public string GetDevicePlatform() {
        return platformIdentifier;
    }

    public string GetDeviceID() {
        return PlayerID.GetPlayerID();
    }

    /// <summary>
    /// Returns an empty string unless the store loads by game-service ID, in which case it returns
    /// the stored game-services ID.
    /// </summary>
    public string GetGameServiceID() {
        string gameServiceId = string.Empty;
        bool hasAssociatedWithGameServices = ThreadUtility.RunOnMainThread(() => GenericStore.instance.loadDataUsingGameServiceID);
        if (hasAssociatedWithGameServices) {
            gameServiceId = ThreadUtility.RunOnMainThread(() => GenericStore.instance.gameServicesID);
        }
        return gameServiceId;
    }

    public string GetGameServicePlatform() {
        string gameServiceName = string.Empty;
        bool hasAssociatedWithGameServices = ThreadUtility.RunOnMainThread(() => GenericStore.instance.loadDataUsingGameServiceID);
        if (hasAssociatedWithGameServices) {
            gameServiceName = BackendServiceCallManager.gameServiceName;
        }

        return gameServiceName;
    }

    /// <summary>
    /// Gives the identity that the request methods send as platformId: the game-services ID when
    /// the store loads by it, otherwise the device player ID.
    /// </summary>
    public string GetConnectorID() {
        string connectorID = string.Empty;
        bool hasAssociatedWithGameServices = ThreadUtility.RunOnMainThread(() => GenericStore.instance.loadDataUsingGameServiceID);
        if (hasAssociatedWithGameServices) {
            connectorID = ThreadUtility.RunOnMainThread(() => GenericStore.instance.gameServicesID);
        } else {
            connectorID = ThreadUtility.RunOnMainThread(() => PlayerID.GetPlayerID());
        }
        return connectorID;
    }

    public string GetAdvertisingID() {
        return ThreadUtility.RunOnMainThread(() => PlayerID.GetAdvertisingID());
    }

    public void GetAssetVersion(string platformID, Action<JsonData> onComplete, Action<BackendError> onError) {
        // Runs on the coroutine path, which sends platformId, an empty adId, platform and client
        // version but no session key. The caller's onComplete runs before the auxiliary handlers
        // see the reply.
        TaskManager.CreateTask(MakeUserServiceCallCoroutine(ThreadUtility.RunOnMainThread(() => BackendServiceCallConfiguration.main).getAssetVersionRoute,
            platformID, null,
            (JsonData response) =>
            {
                onComplete(response);
                HandleAuxiliaryData(response);
            }, onError)).Start();
    }

    public void GetEventData(string platformID, Action<JsonData> onComplete, Action<BackendError> onError) {
        TaskManager.CreateTask(MakeUserServiceCallCoroutine(ThreadUtility.RunOnMainThread(() => BackendServiceCallConfiguration.main).getEventDataRoute,
            platformID, null,
            (JsonData response) =>
            {
                onComplete(response);
                HandleAuxiliaryData(response);
            }, onError)).Start();
    }

    public void GetEventTeaserData(string platformID, Action<JsonData> onComplete, Action<BackendError> onError) {
        TaskManager.CreateTask(MakeUserServiceCallCoroutine(ThreadUtility.RunOnMainThread(() => BackendServiceCallConfiguration.main).getEventTeaserRoute,
            platformID, null,
            (JsonData response) =>
            {
                onComplete(response);
                HandleAuxiliaryData(response);
            }, onError)).Start();
    }

    public void GetOfferWallMapScreenEntranceData(string platformID, Action<JsonData> onComplete, Action<BackendError> onError) {
        TaskManager.CreateTask(MakeUserServiceCallCoroutine(ThreadUtility.RunOnMainThread(() => BackendServiceCallConfiguration.main).getOfferWallMapScreenRoute,
            platformID, null,
            (JsonData response) =>
            {
                onComplete(response);
                HandleAuxiliaryData(response);
            }, onError)).Start();
    }

    public void GetGlobalPromo(Action<JsonData> onComplete, Action<BackendError> onError)
    {
        // Identity, advertising ID and platform are gathered before the call. The callback order
        // matches the other getters: onComplete first, then the auxiliary handlers.
        string connectorID = GetConnectorID();
        string advertisingID = GetAdvertisingID();
        string platform = GetPlatform();
        MakeUserServiceCall(BackendServiceCallConfiguration.main.getGlobalPromoRoute,
            connectorID, advertisingID, platform,
            (JsonData response) =>
            {
                onComplete(response);
                HandleAuxiliaryData(response);
            },
            onError);
    }

    public void GetServerTime(string platformID, Action<JsonData> onComplete, Action<BackendError> onError)
    {
        // Unlike the other getters, the auxiliary handlers run before onComplete here, so any
        // state they update from the reply is already set when the caller's callback runs.
        TaskManager.CreateTask(MakeUserServiceCallCoroutine(ThreadUtility.RunOnMainThread(() => BackendServiceCallConfiguration.main).getServerTimeRoute,
            platformID, null,
            (JsonData response) =>
            {
                HandleAuxiliaryData(response);
                onComplete(response);
            }, onError)).Start();
    }

    public void GetFriendsList(string platformID, IList<string> appIds, Action<JsonData> onComplete, Action<BackendError> onError)
    {
        // Builds a bracketed, comma-separated list of the IDs without quoting them. For IDs "12"
        // and "34" the loop gives "[12,34,", the trim gives "[12,34" and the closing bracket makes
        // "[12,34]". An empty list gives "[]".
        string friendList = "[";
        for (int i = 0; i < appIds.Count; ++i)
        {
            friendList += appIds[i] + ",";
        }
        // Removes the trailing comma that the loop appended. The trim is skipped when nothing was
        // appended, because the only character would then be the opening bracket.
        if (appIds.Count > 0)
        {
            friendList = friendList.Substring(0, friendList.Length - 1);
        }
        friendList += "]";

        Dictionary<string, string> data = new Dictionary<string, string>() { { "friendList", friendList } };

        // The list travels as an extra friendList field on the coroutine path, next to platformId
        // and the empty adId.
        TaskManager.CreateTask(MakeUserServiceCallCoroutine(ThreadUtility.RunOnMainThread(() => BackendServiceCallConfiguration.main).getFriendsListRoute,
            platformID, null,
            (JsonData response) =>
            {
                onComplete(response);
                HandleAuxiliaryData(response);
            },
            onError, data)).Start();
    }

    public void GetGlobalLeaderboard(Action<JsonData> onComplete, Action<BackendError> onError)
    {
        string connectorID = GetConnectorID();
        string advertisingID = GetAdvertisingID();
        string platform = GetPlatform();
        MakeUserServiceCall(BackendServiceCallConfiguration.main.getNonFriendsLeaderboardRoute,
            connectorID, advertisingID, platform,
            (JsonData response) =>
            {
                onComplete(response);
                HandleAuxiliaryData(response);
            },
            onError);
    }

    public void GetLatestGlobalLeaderboard(Action<JsonData> onComplete, Action<BackendError> onError)
    {
        string connectorID = GetConnectorID();
        string advertisingID = GetAdvertisingID();
        string platform = GetPlatform();
        MakeUserServiceCall(BackendServiceCallConfiguration.main.getLatestLeaderboardRoute,
            connectorID, advertisingID, platform,
            (JsonData response) =>
            {
                onComplete(response);
                HandleAuxiliaryData(response);
            },
            onError);
    }

    public void GetEndOfEventLeaderboard(Action<JsonData> onComplete, Action<BackendError> onError)
    {
        // Uses the UserAuthenticationData path. That path also sends gameServiceName,
        // gameServiceId, cachedUid and the session key, and takes the platform from the
        // authentication data.
        UserAuthenticationData userAuthentication = GenerateDefaultUserAuthenticationData();
        MakeUserServiceCall(BackendServiceCallConfiguration.main.getEndOfEventLeaderboardRoute,
            userAuthentication,
            (JsonData response) =>
            {
                onComplete(response);
                HandleAuxiliaryData(response);
            },
            onError);
    }

    public void GetUsername(Action<JsonData> onComplete, Action<BackendError> onError) {
        string connectorID = GetConnectorID();
        string advertisingID = GetAdvertisingID();
        string platform = GetPlatform();

        MakeUserServiceCall(BackendServiceCallConfiguration.main.getUsername,
            connectorID, advertisingID, platform,
            (JsonData response) => {
                onComplete(response);
                HandleAuxiliaryData(response);
            }, onError);
    }

    /// <summary>
    /// Load the user data. This method is DEPRECATED. It will not report the user's game services ID to the server when calling it.
    /// Call LoadUserData instead.
    /// </summary>
    public void LoadLegacyUserData(string platformID, string advertisingID,
        Action<JsonData> onComplete, Action<BackendError> onError)
    {
        // Goes through the three-string overload with no platform, so GetForm falls back to
        // platformIdentifier.
        MakeUserServiceCall(ThreadUtility.RunOnMainThread(() => BackendServiceCallConfiguration.main).loadUserDataRoute,
            platformID, advertisingID,
            (JsonData response) =>
            {
                // The stored session key is replaced only when the reply carries one. A reply
                // without it leaves the old key in place, whereas LoadUserData clears it.
                if (response.Keys.Contains(BackendServiceCallManager.SESSION_KEY_KEY))
                {
                    GenericStore.instance.sessionKey = response[BackendServiceCallManager.SESSION_KEY_KEY].GetString();
                }
                onComplete(response);
                // Auxiliary handlers are skipped whenever the reply contains SERVER_OVERRIDE_KEY.
                // onComplete has already run at this point in either case.
                if (!response.Keys.Contains(BackendServiceCallManager.SERVER_OVERRIDE_KEY))
                {
                    HandleAuxiliaryData(response);
                }
            },
            onError);
    }

    public void LoadUserData(UserAuthenticationData userAuthenticationData,
        string lastSavedTimeFromLocalData, int lastSeasonFromLocalData,
        Action<JsonData> onComplete, Action<BackendError> onError)
    {
        // Sent with the authentication fields, so the server receives the device's last save time
        // and season. The season goes as its decimal string.
        Dictionary<string, string> data = new Dictionary<string, string>() {
            { "lastUpdatedTimeStampFromDevice", lastSavedTimeFromLocalData },
            { "lastSeasonFromDevice", lastSeasonFromLocalData.ToString() }
        };
        MakeUserServiceCall(ThreadUtility.RunOnMainThread(() => BackendServiceCallConfiguration.main).loadUserDataRoute, userAuthenticationData,
            (JsonData response) =>
            {
                // The session key is written before onComplete, so requests issued from that
                // callback already carry it, since the request helpers read it from the store at
                // call time. A reply without a session key clears the stored one.
                if (response.Keys.Contains(BackendServiceCallManager.SESSION_KEY_KEY)) {
                    GenericStore.instance.sessionKey = response[BackendServiceCallManager.SESSION_KEY_KEY].GetString();
                } else {
                    GenericStore.instance.sessionKey = string.Empty;
                }
                if (response.Keys.Contains(BackendServiceCallManager.USER_KEY) && response[BackendServiceCallManager.USER_KEY].Keys.Contains(BackendServiceCallManager.UID_KEY)) {
                    // The uid is read as a whole number and stored as text. With a stored uid
                    // "123" and a reply uid of 456, previousUID becomes "123" and uid becomes
                    // "456". An empty stored uid, or an unchanged one, leaves previousUID as it
                    // was.
                    string uid = response[BackendServiceCallManager.USER_KEY][BackendServiceCallManager.UID_KEY].GetNatural().ToString();
                    string priorUID = GenericStore.instance.uid;
                    if (!string.IsNullOrEmpty(priorUID) && priorUID != uid)
                    {
                        GenericStore.instance.previousUID = priorUID;
                    }
                    GenericStore.instance.uid = uid;
                }
                onComplete(response);
                HandleAuxiliaryData(response);
            },
            onError,
            data);
    }

    public void SaveUserData(string platformID, string advertisingID, string platform,
        string dataKey, string serializedData, Action<JsonData> onComplete, Action<BackendError> onError)
    {
        // Wraps the single key and value in a new dictionary and forwards it to the dictionary
        // overload.
        Dictionary<string, string> dictionary = new Dictionary<string, string>() {
            { dataKey, serializedData }
        };
        SaveUserData(platformID, advertisingID, platform, dictionary, onComplete, onError);
    }

    public void SaveUserData(string platformID, string advertisingID, string platform,
        Dictionary<string, string> keysValuesDict, Action<JsonData> onComplete, Action<BackendError> onError)
    {
        // The caller's dictionary itself is used, so the override entry is added to it.
        // Dictionary.Add throws if the dictionary already holds SERVER_OVERRIDE_KEY.
        Dictionary<string, string> dictionary = keysValuesDict;
        if (_sendServerOverrideOnNextSave)
        {
            dictionary.Add(SERVER_OVERRIDE_KEY, OVERRIDE_COMPLETED);
        }
        
        MakeUserServiceCall(ThreadUtility.RunOnMainThread(() => BackendServiceCallConfiguration.main).saveUserDataRoute, platformID, advertisingID, platform,
            (JsonData response) =>
            {
                // The flag is cleared here rather than when the request is sent.
                // CompleteServiceCall also calls onComplete for DATA_OVERRIDE_REQUIRED on the save
                // route, so such a reply clears the flag as well.
                if (_sendServerOverrideOnNextSave)
                {
                    _sendServerOverrideOnNextSave = false;
                }
                onComplete(response);
                HandleAuxiliaryData(response);
            },
            onError,
            dictionary);
    }

    public void VerifyReceipt(string userLevel, string transactionIdentifier, string productIdentifier, string receipt, PurchasePayload payload, Action<JsonData> onComplete, Action<BackendError> onError)
    {
        // Receipt, product, transaction, payload JSON and level are sent with the authentication
        // fields. GetForm encodes payload, and receipt on Android, because those names are in
        // _phpEncodedKeys.
        UserAuthenticationData userAuthentication = GenerateDefaultUserAuthenticationData();
        string payloadJson = payload.ToJson();
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add(RECEIPT, receipt);
        data.Add("productIdentifier", productIdentifier);
        data.Add("transactionIdentifier", transactionIdentifier);
        data.Add("payload", payloadJson);
        data.Add("level", userLevel);
        if (PlatformUtility.isFacebookGameroom) {
            // Added only when PlatformUtility.isFacebookGameroom is true; it takes the token
            // string of the current access token.
            data.Add("accessToken", AccessToken.CurrentAccessToken.TokenString);
        }

        // The reply goes straight to the caller's callbacks; no auxiliary handlers run for this
        // request.
        MakeUserServiceCall(BackendServiceCallConfiguration.main.verifyReceiptRoute, userAuthentication, onComplete, onError, data);
    }

    public void AddAuxiliaryDataHandler(string key, Action<JsonData> handleJson) {
        // The first handler registered for a key is kept. A later add with the same key is ignored
        // until RemoveAuxiliaryDataHandler frees that key.
        if (!_auxiliaryDataHandlers.ContainsKey(key)) {
            _auxiliaryDataHandlers.Add(key, handleJson);
        }
    }

    public void RemoveAuxiliaryDataHandler(string key) {
        if (_auxiliaryDataHandlers.ContainsKey(key)) {
            _auxiliaryDataHandlers.Remove(key);
        }
    }

    void HandleAuxiliaryData(JsonData fullPacket) {
        // The keys are copied into a list first, so this loop does not enumerate the dictionary
        // itself while handlers run.
        var keys = new List<string>(_auxiliaryDataHandlers.Keys);
        foreach (var key in keys) {
            if (fullPacket.Keys.Contains(key)) {
                var handler = _auxiliaryDataHandlers[key];
                if (handler != null) {
                    // Each handler receives only the value under its own key, not the whole reply.
                    handler(fullPacket[key]);
                }
            }
        }
    }

    void MakeUserServiceCall(string serviceRoute, string platformID, string advertisingID,
        Action<JsonData> onComplete, Action<BackendError> onError, Dictionary<string, string> data = null)
    {
        // Forwards with a null platform, which GetForm later replaces with platformIdentifier.
        MakeUserServiceCall(serviceRoute, platformID, advertisingID, null, onComplete, onError, data);
    }

    void MakeUserServiceCall(string serviceRoute, UserAuthenticationData userAuthenticationData,
        Action<JsonData> onComplete, Action<BackendError> onError, Dictionary<string, string> data = null) {
        // Dictionary.Add throws on a duplicate key, so data passed in by the caller must not
        // already contain any of these six field names.
        data = GetData(data);
        data.Add("platformId", userAuthenticationData.platformId);
        data.Add("gameServiceName", userAuthenticationData.gameServiceName);
        data.Add("gameServiceId", userAuthenticationData.gameServiceId);
        data.Add("adId", userAuthenticationData.adId);
        data.Add("cachedUid", userAuthenticationData.cachedUid);
        data.Add(SESSION_KEY_KEY, GenericStore.instance.sessionKey);
        MakeServiceCall(serviceRoute, userAuthenticationData.platform, onComplete, onError, data);
    }

    void MakeUserServiceCall(string serviceRoute, string platformID, string advertisingID, string platform,
        Action<JsonData> onComplete, Action<BackendError> onError, Dictionary<string, string> data = null)
    {
        // A null advertising ID becomes an empty string, so the adId field is always present. The
        // session key is read from the store at the moment of the call.
        data = GetData(data);
        data.Add("platformId", platformID);
        data.Add("adId", (advertisingID == null) ? string.Empty : advertisingID);
        data.Add(SESSION_KEY_KEY, GenericStore.instance.sessionKey);

        MakeServiceCall(serviceRoute, platform, onComplete, onError, data);
    }

    public void GetFeatureSettings(Action<JsonData> onComplete, Action<BackendError> onError)
    {
        // No identity fields are sent; only the platform from GetPlatform plus the fields GetForm
        // adds.
        MakeServiceCall(ThreadUtility.RunOnMainThread(() => BackendServiceCallConfiguration.main).getFeatureSettings, GetPlatform(), onComplete, onError);
    }

    public void GetNews(Action<JsonData> onComplete, Action<BackendError> onError)
    {
        MakeServiceCall(ThreadUtility.RunOnMainThread(() => BackendServiceCallConfiguration.main).getNews, GetPlatform(), onComplete, onError);
    }

    public void SaveUserIdentification(AnalyticsAttributionPayLoad payload, Action<JsonData> onComplete, Action<BackendError> onError) {
        UserAuthenticationData userAuthentication = GenerateDefaultUserAuthenticationData();
        Dictionary<string, string> data = new Dictionary<string, string>();
        // Each attribution field is added only when countryCode is not the literal "Unknown". When
        // it is "Unknown", none of these fields are sent and only the authentication fields
        // remain.
        if (payload.countryCode != "Unknown") {
            data.Add("countryCode", payload.countryCode);
        }
        if (payload.countryCode != "Unknown") {
            data.Add("identifiers", payload.identifiers);
        }
        if (payload.countryCode != "Unknown") {
            data.Add("deviceUa", payload.deviceUa);
        }
        if (payload.countryCode != "Unknown") {
            data.Add("originationIp", payload.originationIp);
        }
        if (payload.countryCode != "Unknown") {
            data.Add("kochavaId", payload.kochavaId);
        }
        if (payload.countryCode != "Unknown") {
            data.Add("deviceModel", payload.deviceModel);
        }
        if (payload.countryCode != "Unknown") {
            data.Add("deviceOs", payload.deviceOs);
        }
        MakeUserServiceCall(ThreadUtility.RunOnMainThread(() => BackendServiceCallConfiguration.main).saveUserIdentification, userAuthentication, onComplete, onError, data);
    }

    public void GetGameServiceDetails(string gameServiceId, string platformID, Action<JsonData> onComplete, Action<BackendError> onError) {
        // Sends the fixed game-service name with the given ID through the three-string overload.
        // That overload adds only platformId, adId and the session key, so its fields do not clash
        // with these two keys.
        Dictionary<string, string> data = new Dictionary<string, string>() {
            { "gameServiceName", gameServiceName },
            { "gameServiceId", gameServiceId }
        };

        MakeUserServiceCall(ThreadUtility.RunOnMainThread(() => BackendServiceCallConfiguration.main).getGameServiceDetails,
            platformID,
            null,
            (JsonData response) => {
                onComplete(response);
                HandleAuxiliaryData(response);
            }, onError, data);
    }

    public void AddGameServicesID(string gameServiceId, string platformID, Action<JsonData> onComplete, Action<BackendError> onError) {
        // Same field set and route handling as GetGameServiceDetails; only the configured route
        // differs.
        Dictionary<string, string> data = new Dictionary<string, string>() {
            { "gameServiceName", gameServiceName },
            { "gameServiceId", gameServiceId }
        };

        MakeUserServiceCall(ThreadUtility.RunOnMainThread(() => BackendServiceCallConfiguration.main).addGameServicesID,
            platformID,
            null,
            (JsonData response) =>
            {
                onComplete(response);
                HandleAuxiliaryData(response);
            }, onError, data);
    }

    public void UpdateGameServiceIDUser(string gameServiceId, string platformID, Action<JsonData> onComplete, Action<BackendError> onError) {
        Dictionary<string, string> data = new Dictionary<string, string>() {
            { "gameServiceName", gameServiceName },
            { "gameServiceId", gameServiceId }
        };

        MakeUserServiceCall(ThreadUtility.RunOnMainThread(() => BackendServiceCallConfiguration.main).updateGameServiceIdUser,
            platformID,
            null,
            (JsonData response) =>
            {
                onComplete(response);
                HandleAuxiliaryData(response);
            }, onError, data);
    }

    public void GetSteamUserInfo(string steamId, Action<JsonData> onComplete, Action<BackendError> onError)
    {
        // Sent directly through MakeServiceCall, so there is no session key or adId, and
        // platformIdentifier is passed as the platform.
        Dictionary<string, string> data = new Dictionary<string, string>() {
            { "steamId", steamId },
            { "platformId", PlayerID.GetPlayerID() }
        };

        MakeServiceCall(BackendServiceCallConfiguration.main.steamGetUserInfo, platformIdentifier, onComplete, onError, data);
    }

    public void GetSteamAssetPrices(string steamAppId, string currencyCode, Action<JsonData> onComplete, Action<BackendError> onError)
    {
        // The app ID travels under the steamId field name, beside the device player ID and the
        // requested currency.
        Dictionary<string, string> data = new Dictionary<string, string>() {
            { "steamId", steamAppId },
            { "platformId", PlayerID.GetPlayerID() },
            { "currencyCode", currencyCode }
        };

        MakeServiceCall(BackendServiceCallConfiguration.main.steamGetAssetPrices, platformIdentifier, onComplete, onError, data);
    }

    public void SteamInitTxn(string itemId, string steamId, string languageCode, string currencyCode, string itemDescription, bool useSandboxTestMode, Action<JsonData> onComplete, Action<BackendError> onError)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("itemId", itemId);
        data.Add("steamId", steamId);
        data.Add("languageCode", languageCode);
        data.Add("currencyCode", currencyCode);
        data.Add("description", itemDescription);
        // The sandbox flag is sent only from dev or stage builds, and only when it is requested.
        // bool.ToString gives "True".
        if (PlatformUtility.isDev || PlatformUtility.isStage)
        {
            if (useSandboxTestMode)
            {
                data.Add("useSandbox", useSandboxTestMode.ToString());
            }
        }
        
        // The player ID from the game controller is sent as platformId, and the advertising ID
        // goes as an empty string.
        MakeUserServiceCall(BackendServiceCallConfiguration.main.steamInitTxn, BaseGameController.instance.user.playerId, null, onComplete, onError, data);
    }

    public void SteamFinalizeTxn(string orderId, string steamId, PurchasePayload payload, bool useSandboxTestMode, Action<JsonData> onComplete, Action<BackendError> onError)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("orderId", orderId);
        data.Add("steamId", steamId);
        data.Add("payload", payload.ToJson());
        if (PlatformUtility.isDev || PlatformUtility.isStage)
        {
            if (useSandboxTestMode)
            {
                data.Add("useSandbox", useSandboxTestMode.ToString());
            }
        }

        MakeUserServiceCall(BackendServiceCallConfiguration.main.steamFinalizeTxn, BaseGameController.instance.user.playerId, null, onComplete, onError, data);
    }

    void MakeServiceCall(string serviceRoute, string platform,
        Action<JsonData> onComplete, Action<BackendError> onError, Dictionary<string, string> data = null) {
        // The form and the request are built and sent inside ThreadUtility.RunOnMainThread. The
        // reply is handled by CompleteServiceCall through the send callback.
        ThreadUtility.RunOnMainThread(() => {
            data = GetData(data);
            WWWForm form = GetForm(data, platform);

            // The route is resolved against rootUri by standard Uri rules. A route that starts
            // with "/" replaces the root's path, and a root without a trailing "/" loses its last
            // segment, so ".../api/v1" with route "save" becomes ".../api/save".
            Uri uri = new Uri(new Uri(BackendServiceCallConfiguration.main.rootUri), serviceRoute);
            // The defaults are two retries and a three-second timeout. The receipt route gets one
            // retry with fifteen seconds, and the load-user route gets one retry with ten seconds.
            int maxRetries = 2;
            if (serviceRoute == VERIFY_RECEIPT || serviceRoute == LOAD_USER) {
                maxRetries = 1;
            }

            float timeoutSeconds = 3f;
            if (serviceRoute == VERIFY_RECEIPT) {
                timeoutSeconds = 15f;
            } else if (serviceRoute == LOAD_USER) {
                timeoutSeconds = 10f;
            }

            RALROVOWebRequestParams requestParams = new RALROVOWebRequestParams(uri.AbsoluteUri, UnityWebRequest.kHttpVerbPOST, 
                maxRetries, 0.5f, timeoutSeconds);
        
            RALROVOWebRequest request = new RALROVOWebRequest(requestParams, form);

            // CompleteServiceCall receives the finished request and disposes of it after the
            // callbacks.
            request.Send((RALROVOWebRequest completeRequest) => { CompleteServiceCall(serviceRoute, completeRequest, onComplete, onError); }, 
                () => new DownloadHandlerBuffer());
        });
    }

    /// <summary>
    /// Adds the same identity fields as the three-string MakeUserServiceCall, but without the
    /// session key. The inner task is awaited by yielding it.
    /// </summary>
    IEnumerator MakeUserServiceCallCoroutine(string serviceRoute, string platformID, string advertisingID,
            Action<JsonData> onComplete, Action<BackendError> onError, Dictionary<string, string> data = null) {
        data = GetData(data);
        data.Add("platformId", platformID);
        data.Add("adId", (advertisingID == null) ? string.Empty : advertisingID);
        yield return TaskManager.CreateTask(MakeServiceCallCoroutine(serviceRoute, onComplete, onError, data)).Start();
    }

    /// <summary>
    /// Same request setup as MakeServiceCall, except that the default timeout is ten seconds.
    /// GetForm gets no platform here, so the platform field is always platformIdentifier.
    /// </summary>
    IEnumerator MakeServiceCallCoroutine(string serviceRoute, Action<JsonData> onComplete, Action<BackendError> onError, Dictionary<string, string> data = null) {
        data = GetData(data);
        WWWForm form = GetForm(data);

        Uri uri = new Uri(new Uri(ThreadUtility.RunOnMainThread(() => BackendServiceCallConfiguration.main).rootUri), serviceRoute);
        int maxRetries = 2;
        if (serviceRoute == VERIFY_RECEIPT || serviceRoute == LOAD_USER) {
            maxRetries = 1;
        }

        float timeoutSeconds = 10f;
        if (serviceRoute == VERIFY_RECEIPT) {
            timeoutSeconds = 15f;
        } else if (serviceRoute == LOAD_USER) {
            timeoutSeconds = 10f;
        }

        RALROVOWebRequestParams requestParams = new RALROVOWebRequestParams(uri.AbsoluteUri, UnityWebRequest.kHttpVerbPOST,
            maxRetries, 0.5f, timeoutSeconds);

        RALROVOWebRequest request = new RALROVOWebRequest(requestParams, form);

        // Yields until the request finishes. Completion then runs inside this coroutine rather
        // than from a send callback.
        yield return request.Send(null, () => new DownloadHandlerBuffer());

        CompleteServiceCall(serviceRoute, request, onComplete, onError);
    }

    /// <summary>
    /// Lets every helper accept a null dictionary. Any other dictionary is returned as is, so
    /// fields added later land in the caller's own dictionary.
    /// </summary>
    Dictionary<string, string> GetData(Dictionary<string, string> data) {
        if (data == null) {
            data = new Dictionary<string, string>();
        }
        return data;
    }

    WWWForm GetForm(Dictionary<string, string> data, string platform = null) {
        WWWForm form = null;

        // The form is assigned inside the lambda and returned afterwards, so this method relies on
        // RunOnMainThread running the action before it returns.
        ThreadUtility.RunOnMainThread(() => {
            data = GetData(data);
            // Add throws if the caller already supplied a platform or clientVersion field.
            data.Add("platform", string.IsNullOrEmpty(platform) ? BackendServiceCallManager.platformIdentifier : platform);
            data.Add("clientVersion", TrackedBundleVersion.Current.version);

            // Sorting fixes the field order in the body, so the signature covers a repeatable
            // string. SortedDictionary orders the keys with the default string comparer.
            SortedDictionary<string, string> sortedData = new SortedDictionary<string, string>(data);

            form = new WWWForm();
            foreach (var datum in sortedData) {
                if (_phpEncodedKeys.Contains(datum.Key)) {
                    form.AddField(datum.Key, EncodeForPHP(datum.Value));
                }
                else {
                    form.AddField(datum.Key, datum.Value);
                }
            }

            string secretKey = BackendServiceCallConfiguration.main.secretKey;
            // The signature is computed over the encoded body text and only then appended. The
            // signature field is therefore not part of what is signed, and it has to be the last
            // field added.
            string signature = GetSignature(secretKey, Encoding.UTF8.GetString(form.GetDataWithUppercaseHexCodes()));
            form.AddField("signature", signature);
        });

        return form;
    }

    /// <summary>
    /// Escapes the value, then maps the listed characters to their percent forms and a space to
    /// "+", then uppercases lowercase hex escapes. None of the replacement strings contains another
    /// key, so the Hashtable's unordered iteration does not change the result.
    /// </summary>
    string EncodeForPHP(string paramsString) {
        paramsString = WWW.EscapeURL(paramsString);
        Hashtable htParams = new Hashtable();
        htParams["~"] = "%7E";
        htParams["*"] = "%2A";
        htParams["("] = "%28";
        htParams[")"] = "%29";
        htParams[" "] = "+";

        foreach (string key in htParams.Keys) {
            paramsString = paramsString.Replace(key, htParams[key].ToString());
        }

        // Matches only escapes whose two hex digits are digits or lowercase letters, so "%3a"
        // becomes "%3A". "%7E" from the table above is already uppercase and is left as it is.
        Regex rePattern = new Regex("%[a-f0-9]{2}");
        paramsString = rePattern.Replace(paramsString, m => m.Value.ToUpperInvariant());

        return paramsString;
    }

    /// <summary>
    /// Calls to this method are dropped at compile time unless DEV or STAGE is defined.
    /// </summary>
    [System.Diagnostics.Conditional("DEV")]
    [System.Diagnostics.Conditional("STAGE")]
    static void LogServiceCall(string endPoint, Dictionary<string, string> data) {
        StringBuilder sb = new StringBuilder(string.Empty, 256);
        sb.Append("[");
        foreach (string key in data.Keys) {
            sb.AppendFormat("\n    {0} : {1}", key, data[key]);
        }
        sb.Append("\n]");
    }

    /// <summary>
    /// Runs on the main thread. After whichever callback branch ran, it disposes of the request and
    /// updates maintenance mode.
    /// </summary>
    void CompleteServiceCall(string serviceRoute, RALROVOWebRequest request, Action<JsonData> onComplete, Action<BackendError> onError) {
        ThreadUtility.RunOnMainThread(() => {
            BackendError.BackendErrorTypeKey errorType = BackendError.BackendErrorTypeKey.NONE;
            // A transport error reports an ErrorEvent to Mentor and calls onError with the WWW
            // type; the body is not parsed.
            if (request.error != null) {
                ErrorEvent errorEvent = new ErrorEvent(request.error, "WWW", "Service Call Error", serviceRoute, "BackendServiceCallManager", "CompleteServiceCall");
                Mentor.Instance.SendEvent(errorEvent);
                errorType = BackendError.BackendErrorTypeKey.WWW;

                onError(new BackendError(errorType, request.error));
            } else {
                JsonData response = JsonMapper.ToObject(request.downloadHandler.text);

                // A reply with no success key, or with success equal to 0, is treated as a backend
                // error built from the reply.
                if (!response.Keys.Contains("success") || (int)response["success"] == 0) {
                    BackendError error = new BackendError(response);
                    errorType = error.type;
                    string loadUserDataRoute = BackendServiceCallConfiguration.main.loadUserDataRoute;
                    string saveUserDataRoute = BackendServiceCallConfiguration.main.saveUserDataRoute;

                    // DATA_OVERRIDE_REQUIRED on the load or save route is passed to onComplete, so
                    // the caller receives that reply as a result. Invalid-session and out-of-date
                    // errors open dialogs and call neither callback.
                    if (errorType == BackendError.BackendErrorTypeKey.DATA_OVERRIDE_REQUIRED && (serviceRoute == loadUserDataRoute || serviceRoute == saveUserDataRoute)) {
                        onComplete(response);
                    } else if (errorType == BackendError.BackendErrorTypeKey.INVALID_SESSION_KEY)
                    {
                        PromptInvalidSessionGameReset();
                    } else if (errorType == BackendError.BackendErrorTypeKey.VERSION_OUT_OF_DATE) {
                        ForceUpdateRelease();
                    } else {
                        onError(error);
                    }
                } else {
                    onComplete(response);
                }
            }
            request.Dispose();

            // errorType stays NONE on success and is WWW on a transport failure, so any outcome
            // other than MAINTENANCE_MODE clears the maintenance flag.
            UpdateMaintenanceMode(errorType);
        });
    }

    /// <summary>
    /// The event fires only on a change. A MAINTENANCE_MODE reply after normal ones raises it with
    /// true, and the next reply of any other type raises it with false.
    /// </summary>
    void UpdateMaintenanceMode(BackendError.BackendErrorTypeKey errorType) {
        bool wasInMaintenanceMode = _isInMaintenanceMode;
        _isInMaintenanceMode = errorType == BackendError.BackendErrorTypeKey.MAINTENANCE_MODE;
        if (wasInMaintenanceMode != _isInMaintenanceMode && onMaintenanceModeChanged != null) {
            onMaintenanceModeChanged(_isInMaintenanceMode);
        }
    }

    string GetSignature(string secretKey, string data) {
        // The message is the form text followed by the secret, and the same secret is the MAC key.
        // HMAC.Create supplies the platform's default HMAC algorithm, and the hash is returned as
        // Base64.
        string message = data + secretKey;
        byte[] messageBytes = Encoding.UTF8.GetBytes(message);
        var hmacsha256 = HMAC.Create();
        hmacsha256.Key = Encoding.UTF8.GetBytes(secretKey);
        return Convert.ToBase64String(hmacsha256.ComputeHash(messageBytes)).ToString();
    }

    void ForceUpdateRelease()
    {
        // Saving stays blocked after this dialog, since nothing here clears blockSaving. The
        // dialog's button opens the store page and then quits.
        BaseGameController.instance.settings.blockSaving = true;

        string title = "UPDATE AVAILABLE!";
        string message = "<size=40>A new version is available in the store.\nPlease update your game now!</size>";
        string okButton = "<size=40>GO TO STORE</size>";

        // Uses the preloader's dialog while a preloader exists. Otherwise it uses the screen
        // manager's dialog and hides both HUD bars. If neither is available it only logs an error.
        if (Preloader.instance != null)
        {
            Preloader.instance.StopLoadingVisuals();
            Preloader.instance.ShowDialog(title, message, okButton, null, OnOpenAppStoreURLClicked, true);
        }
        else if (ScreenManager.instance != null)
        {
            ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false,
                (dialog) =>
                {
                    dialog.Initialize(title, message, okButton, null, OnOpenAppStoreURLClicked, true, false);
                    HudManager.instance.HideTopHud();
                    HudManager.instance.HideBottomHud();
                });
        }
        else
        {
            Debug.LogError("BackendService.ForceUpdateRelease: Can't find a suitable dialog to display force update popup.");
        }
    }

    void PromptInvalidSessionGameReset()
    {
        // Saving is blocked until the player presses the reload button, which unblocks saving and
        // then resets the game.
        BaseGameController.instance.settings.blockSaving = true;
        UILocalizationSettings loc = UILocalizationSettings.main;
        ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (dialog) =>
        {
            dialog.Initialize(loc.reloadGameTitle, loc.sessionKeyInvalidReloadGame, loc.reloadButton, null, () =>
            {
                BaseGameController.instance.settings.blockSaving = false;
                BaseGameController.instance.ResetGame();
            }, true, false);
        });
    }

    private void OnOpenAppStoreURLClicked()
    {
        // Opens the app's store listing, then quits the application.
        Application.OpenURL(@"https://play.google.com/store/apps/details?id=com.soltavex.ralleto");
        Application.Quit();
    }

    /// <summary>Parse a server date string dd/MM/yyyy HH:mm:ss as a DateTime in the device's timezone.</summary>
    /// <param name="serverDate">The raw server date string to parse.</param>
    /// <returns>A DateTime corresponding to the server date string, or DateTime.MinValue if the string is malformed.</returns>
    public static DateTime ParseServerDateLocal(string serverDate) {
        return ParseServerDate(serverDate, false);
    }

    /// <summary>Parse a server date string dd/MM/yyyy HH:mm:ss as a DateTime in UTC.</summary>
    /// <param name="serverDate">The raw server date string to parse.</param>
    /// <returns>A DateTime corresponding to the server date string, guaranteed to be in UTC, or DateTime.MinValue if the string is malformed.</returns>
    public static DateTime ParseServerDateUTC(string serverDate) {
        return ParseServerDate(serverDate, true);
    }

    /// <summary>Converts a DateTime to a server representable date string.</summary>
    /// <param name="dateTime">The DateTime to convert.</param>
    /// <returns>A server representative date.</returns>
    public static string DateTimeToServerTimeString(DateTime dateTime) {
        // The DateTime's Kind is ignored, so a local value and a UTC value with the same clock
        // reading produce the same string.
        return dateTime.ToString(SERVER_DATE_FORMAT, System.Globalization.CultureInfo.InvariantCulture);
    }

    static DateTime ParseServerDate(string serverDate, bool setUtc) {
        DateTime result;
        // The invariant culture keeps "/" and ":" in the format as written, and the same holds in
        // DateTimeToServerTimeString. A failed parse
        // yields DateTime.MinValue, which callers must test for.
        if (DateTime.TryParseExact(serverDate, SERVER_DATE_FORMAT, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result)) {
            if (setUtc)
                result = new DateTime(result.Ticks, DateTimeKind.Utc);
            return result;
        }

        return DateTime.MinValue;
    }
}
