/*
 * Collects install attribution from the Kochava tracker each time the service is initialized,
 * caches its fields in PlayerPrefs and sends them to the backend. Initialize starts a coroutine
 * that polls the tracker first for a device id and then for an attribution JSON string, each with
 * a bounded number of retries. A string that arrives is parsed into an AnalyticsAttributionPayLoad
 * and its known fields are cached. If none arrives, the payload is rebuilt from values cached by
 * earlier runs. The payload goes to the backend only when cached identifiers and a device id both
 * exist, and the backend reply sets a persisted flag.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using SoltaVex.ThirdParty.LitJson;

/// <summary>
/// Immutable set of attribution fields passed to the backend. Only the parameterized constructor
/// maps null or empty values to UNKNOWN. A bare `new AnalyticsAttributionPayLoad()` is the struct
/// default, which leaves every field null.
/// </summary>
public struct AnalyticsAttributionPayLoad
{
    /// <summary>
    /// Marks a missing value. LocallyStoreKochavaAttribution treats it as nothing to save, so a
    /// real value equal to this text would never be cached.
    /// </summary>
    public const string UNKNOWN = "Unknown";
    
    public const string COUNTRY_CODE_AS_SERVER_KEY = "countryCode";
    public const string IDENTIFIERS_AS_SERVER_KEY = "identifiers";
    public const string DEVICE_UA_AS_SERVER_KEY = "deviceUa";
    public const string ORIGINATION_IP_AS_SERVER_KEY = "originationIp";
    public const string KOCHAVA_ID_AS_SERVER_KEY = "kochavaId";
    public const string DEVICE_MODEL_AS_SERVER_KEY = "deviceModel";
    public const string DEVICE_OS_AS_SERVER_KEY = "deviceOs";
    
    public readonly string countryCode;
    public readonly string identifiers;
    public readonly string deviceUa;
    public readonly string originationIp;
    public readonly string kochavaId;
    public readonly string deviceModel;
    public readonly string deviceOs;

    public AnalyticsAttributionPayLoad(
        string countryCode = UNKNOWN, 
        string identifiers = UNKNOWN, 
        string deviceUa = UNKNOWN, 
        string originationIp = UNKNOWN, 
        string kochavaId = UNKNOWN, 
        string deviceModel = UNKNOWN,
        string deviceOs = UNKNOWN)
    {
        // Every field follows the same rule: null or "" becomes UNKNOWN, and anything else is
        // kept. For example, countryCode "" gives "Unknown", while "US" stays "US".
        this.countryCode = string.IsNullOrEmpty(countryCode) ? UNKNOWN : countryCode;
        this.identifiers = string.IsNullOrEmpty(identifiers) ? UNKNOWN : identifiers;
        this.deviceUa = string.IsNullOrEmpty(deviceUa) ? UNKNOWN : deviceUa;
        this.originationIp = string.IsNullOrEmpty(originationIp) ? UNKNOWN : originationIp;
        this.kochavaId = string.IsNullOrEmpty(kochavaId) ? UNKNOWN : kochavaId;
        this.deviceModel = string.IsNullOrEmpty(deviceModel) ? UNKNOWN : deviceModel;
        this.deviceOs = string.IsNullOrEmpty(deviceOs) ? UNKNOWN : deviceOs;
    }
}

public class ThirdPartyAnalyticsMediationService : ServiceBase
{
    Coroutine _pollKochavaCoroutine;

    /// <summary>
    /// Seconds between tracker polls, set in the inspector. Each of the two polls retries at most
    /// ten times, so a value of 3 waits up to 30 s for the device id and up to 30 s more for
    /// attribution.
    /// </summary>
    [SerializeField]
    int _kochavaAttributionPollPeriodSeconds;

    public const string EMPTY_ATTRIBUTION = "";

    /// <summary>
    /// The cached fields use keys with this prefix, e.g. DEVICE_ID is "analytics_device_id". The
    /// server-received flag key has no prefix.
    /// </summary>
    const string ANALYTICS_PREFIX = "analytics_";
    const string DEVICE_ID = ANALYTICS_PREFIX + "device_id";
    const string COUNTRY_CODE = ANALYTICS_PREFIX + "country_code";
    const string IDENTIFIERS = ANALYTICS_PREFIX + "identifiers";
    const string ORIGIN_IP = ANALYTICS_PREFIX + "origin_ip";
    const string DEVICE_UA = ANALYTICS_PREFIX + "device_ua";
    const string DEVICE_MODEL = ANALYTICS_PREFIX + "device_model";
    const string DEVICE_OS = ANALYTICS_PREFIX + "device_os";
    const string DID_SERVER_RECEIVE_ANALYTICS = "didServerReceiveAnalytics";
    
    /// <summary>
    /// Each cached field is a PlayerPrefs string that reads as "" when it was never written, which
    /// is how the poll tells a never-stored value apart from a stored UNKNOWN.
    /// </summary>
    string localKochavaDeviceId
    {
        get { return PlayerPrefs.GetString(DEVICE_ID, string.Empty); }
        set { PlayerPrefs.SetString(DEVICE_ID, value); }
    }

    string localKochavaCountryCode
    {
        get { return PlayerPrefs.GetString(COUNTRY_CODE, string.Empty); }
        set { PlayerPrefs.SetString(COUNTRY_CODE, value); }
    }

    string localKochavaIdentifiers
    {
        get { return PlayerPrefs.GetString(IDENTIFIERS, string.Empty); }
        set { PlayerPrefs.SetString(IDENTIFIERS, value); }
    }

    string localKochavaOriginIp
    {
        get { return PlayerPrefs.GetString(ORIGIN_IP, string.Empty); }
        set { PlayerPrefs.SetString(ORIGIN_IP, value); }
    }

    string localKochavaDeviceUa
    {
        get { return PlayerPrefs.GetString(DEVICE_UA, string.Empty); }
        set { PlayerPrefs.SetString(DEVICE_UA, value); }
    }
    string localKochavaDeviceModel
    {
        get { return PlayerPrefs.GetString(DEVICE_MODEL, string.Empty); }
        set { PlayerPrefs.SetString(DEVICE_MODEL, value); }
    }
    string localKochavaDeviceOs
    {
        get { return PlayerPrefs.GetString(DEVICE_OS, string.Empty); }
        set { PlayerPrefs.SetString(DEVICE_OS, value); }
    }

    /// <summary>
    /// PlayerPrefs has no bool type, so the flag is stored as 1 or 0, and a missing key reads as
    /// false.
    /// </summary>
    bool didServerReceiveAnalytics
    {
        get
        {
            int i = PlayerPrefs.GetInt(DID_SERVER_RECEIVE_ANALYTICS, 0);
            return i != 0;
        }
        set
        {
            int b = value ? 1 : 0;
            PlayerPrefs.SetInt(DID_SERVER_RECEIVE_ANALYTICS, b);
        }
    }
    
    public override void Initialize()
    {
        _pollKochavaCoroutine = StartCoroutine(PollForKochavaAttribution());
    }

    protected override void OnDestroy()
    {
        if (_pollKochavaCoroutine != null)
        {
            StopCoroutine(_pollKochavaCoroutine);
            _pollKochavaCoroutine = null;
        }
    }
    
    IEnumerator PollForKochavaAttribution()
    {
        bool newDataFound = false;

        AnalyticsAttributionPayLoad attributionPayload = new AnalyticsAttributionPayLoad();
        
        // Retrieve device id
        int currentAttempt = 0;
        string retrievedKochavaDeviceId = localKochavaDeviceId;
        newDataFound = true;
        
        // The tracker returns "" until it has an id. If the id is still "" after ten waits,
        // isValidDeviceId is false below and nothing is sent.
        retrievedKochavaDeviceId = Kochava.Tracker.GetDeviceId();
        while (retrievedKochavaDeviceId == string.Empty && currentAttempt < 10)
        {
            yield return new WaitForSeconds(_kochavaAttributionPollPeriodSeconds);
            retrievedKochavaDeviceId = Kochava.Tracker.GetDeviceId();
            currentAttempt++;
        }

        // Only a real id overwrites the cached one, so a timeout leaves the last stored id in
        // PlayerPrefs.
        if (retrievedKochavaDeviceId != string.Empty)
        {
            localKochavaDeviceId = retrievedKochavaDeviceId;
        }
        Debug.Log("Kochava deviceId: " + Kochava.Tracker.GetDeviceId());
        
        // Retrieve attribution
        currentAttempt = 0;
        bool needAttribution = localKochavaIdentifiers == string.Empty || newDataFound;
        newDataFound = true;
        string retrievedKochavaAttribution = Kochava.Tracker.GetAttribution();
        while (retrievedKochavaAttribution == string.Empty && currentAttempt < 10)
        {
            yield return new WaitForSeconds(_kochavaAttributionPollPeriodSeconds);
            retrievedKochavaAttribution = Kochava.Tracker.GetAttribution();
            currentAttempt++;
        }

        if (retrievedKochavaAttribution != string.Empty)
        {
            // A fresh string is parsed and its known fields are cached before sending, so a later
            // run that times out can reuse them.
            attributionPayload = ExtractKochavaAttributionFromString(retrievedKochavaAttribution, retrievedKochavaDeviceId);
            LocallyStoreKochavaAttribution(attributionPayload);
        }
        else
        {
            // Rebuilt from earlier runs. Fields never cached read as "" and become UNKNOWN in the
            // constructor, while kochavaId comes from this run's poll.
            attributionPayload = new AnalyticsAttributionPayLoad(
                localKochavaCountryCode,
                localKochavaIdentifiers,
                localKochavaDeviceUa,
                localKochavaOriginIp,
                retrievedKochavaDeviceId,
                localKochavaDeviceModel,
                localKochavaDeviceOs);
        }
        Debug.Log("Kochava attribution: " + Kochava.Tracker.GetAttribution());

        // Reads PlayerPrefs after the branch above, so identifiers saved moments ago count. The
        // no-attribution response stores UNKNOWN there, which is non-empty, so a send still
        // happens when a device id exists.
        bool isValidIdentifiers = localKochavaIdentifiers != string.Empty;
        bool isValidDeviceId = retrievedKochavaDeviceId != string.Empty;
        bool isValidAttribution = isValidIdentifiers && isValidDeviceId;
        bool shouldReportToServer = !didServerReceiveAnalytics || newDataFound;
        if (isValidAttribution)
        {
            SendKochavaAttributionToServer(attributionPayload);
        }
    }

    /// <summary>
    /// Builds a payload from the tracker's JSON string. The top level supplies country_code and
    /// identifiers, and install.meta supplies origination_ip, device_ua, device_model and device,
    /// which fills deviceOs. Any key that is missing or not a string ends up as UNKNOWN, and
    /// kochavaId is always the id passed in.
    /// </summary>
    AnalyticsAttributionPayLoad ExtractKochavaAttributionFromString(string attribution, string kochavaDeviceId)
    {
        // The parameterless struct form leaves the fields null; both branches below replace it.
        var payload = new AnalyticsAttributionPayLoad();
        // This exact response means the tracker has no attribution. Storing UNKNOWN stops
        // identifiers from reading as empty, while the payload holds only the device id.
        bool noAttribution = attribution == "{\"attribution\":false}";
        if (noAttribution || string.IsNullOrEmpty(attribution))
        {
            localKochavaIdentifiers = AnalyticsAttributionPayLoad.UNKNOWN;;
            payload = new AnalyticsAttributionPayLoad(kochavaId: kochavaDeviceId);
        }
        else
        {
            // The as-casts below yield null rather than throwing when a value has another type, so
            // a missing install or meta object leaves its four fields UNKNOWN.
            Dictionary<string, object> kochavaAttribution = Kochava.Json.ToObj<Dictionary<string, object>>(attribution);

            string kochavaCountryCode = GetValueOrDefault(kochavaAttribution, "country_code", null) as string;
            string kochavaIdentifiers = GetValueOrDefault(kochavaAttribution, "identifiers", null) as string;
            string kochavaOriginationIp = null;
            string kochavaDeviceUa = null;
            string kochavaDeviceModel = null;
            string kochavaDeviceOs = null;

            Dictionary<string,object> install = GetValueOrDefault(kochavaAttribution, "install", null) as Dictionary<string, object>;
            if (install != null)
            {
                Dictionary<string,object> meta = GetValueOrDefault(install, "meta", null) as Dictionary<string, object>;
                if (meta != null)
                {
                    kochavaOriginationIp = GetValueOrDefault(meta, "origination_ip", null) as string;
                    kochavaDeviceUa = GetValueOrDefault(meta, "device_ua", null) as string;
                    kochavaDeviceModel = GetValueOrDefault(meta, "device_model", null) as string;
                    kochavaDeviceOs = GetValueOrDefault(meta, "device", null) as string;
                }
            }

            payload = new AnalyticsAttributionPayLoad(
                kochavaCountryCode,
                kochavaIdentifiers,
                kochavaDeviceUa,
                kochavaOriginationIp,
                kochavaDeviceId,
                kochavaDeviceModel,
                kochavaDeviceOs);
        }

        return payload;
    }

    /// <summary>
    /// Returns the given default when the key is absent. Dictionary throws on a null key, which the
    /// literal keys used here never are.
    /// </summary>
    TValue GetValueOrDefault<TKey, TValue>(Dictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue)
    {
        return dictionary.TryGetValue(key, out TValue result) ? result : defaultValue;
    }

    /// <summary>
    /// Writes only fields that carry a real value, so a partial response never erases a field saved
    /// by an earlier run. kochavaId is not stored here; the poll caches the device id itself.
    /// </summary>
    void LocallyStoreKochavaAttribution(AnalyticsAttributionPayLoad attributionPayload)
    {
        if (attributionPayload.countryCode != AnalyticsAttributionPayLoad.UNKNOWN)
        {
            localKochavaCountryCode = attributionPayload.countryCode;
        }
        if (attributionPayload.deviceModel != AnalyticsAttributionPayLoad.UNKNOWN)
        {
            localKochavaDeviceModel = attributionPayload.deviceModel;
        }
        if (attributionPayload.deviceOs != AnalyticsAttributionPayLoad.UNKNOWN)
        {
            localKochavaDeviceOs = attributionPayload.deviceOs;
        }
        if (attributionPayload.deviceUa != AnalyticsAttributionPayLoad.UNKNOWN)
        {
            localKochavaDeviceUa = attributionPayload.deviceUa;
        }
        if (attributionPayload.identifiers != AnalyticsAttributionPayLoad.UNKNOWN)
        {
            localKochavaIdentifiers = attributionPayload.identifiers;
        }
        if (attributionPayload.originationIp != AnalyticsAttributionPayLoad.UNKNOWN)
        {
            localKochavaOriginIp = attributionPayload.originationIp;
        }
    }

    /// <summary>
    /// The success callback sets the received flag and the error callback clears it. Both write
    /// PlayerPrefs, so the flag persists across launches.
    /// </summary>
    void SendKochavaAttributionToServer(AnalyticsAttributionPayLoad payload)
    {
        BackendServiceCallManager.instance.SaveUserIdentification(payload,
            (JsonData data) =>
            {
                didServerReceiveAnalytics = true;
            },
            (BackendError error) =>
            {
                didServerReceiveAnalytics = false;
            });
    }
}
