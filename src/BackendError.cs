/*
 * Carries one backend failure as a type key, a description and the server's time. It is built
 * either directly or from a JSON error response, whose "error" and "serverTime" fields fall back
 * to set values when they are absent or unreadable.
 */
using System;
using System.Collections.Generic;
using SoltaVex.ThirdParty.LitJson;

public class BackendError
{
    /// <summary>
    /// Names must match the server's "error" strings exactly for Enum.Parse to find them. Members
    /// after WWW take consecutive values, so inserting one mid-list renumbers every later member,
    /// including values already stored in serialized assets.
    /// </summary>
    public enum BackendErrorTypeKey
    {
        UNKNOWN = -1,
        NONE = 0,
        WWW = 1,
        MISSING_PARAMETERS,
        VERSION_OUT_OF_DATE,
        DATA_OVERRIDE_REQUIRED,
        DATA_OVERRIDE_FAILED,
        PATH_NOT_FOUND,
        INVALID_AUTH,
        MAINTENANCE_MODE,
        ASSET_VERSIONS_NOT_FOUND,
        MISSING_DATA,
        INVALID_USER,
        SAVE_ERROR,
        INVALID_SESSION_KEY,
        USE_LINK_FAILED,
        USE_LINK_SOURCE,
        LINK_EXISTS,
        WRONG_USER,
        GAMESERVICE_UNLINK_FAILED,
        USER_BANNED,
        NO_RESPONSE,
        MALFORMED_RESPONSE,
        FEATURE_DRYRUN,
        FEATURE_KILLED,
        NO_LAST_LEADERBOARD,
        BUCKET_FULL,
        STEAM_API_ERROR,
        ORDER_NOT_FOUND_RETRY,
        INVALID_GAME_SERVICE_ID,
        EVENT_NOT_ENDED
    }
    
    public BackendErrorTypeKey type { get; private set; }
    public string errorDescription { get; private set; }
    public DateTime serverTime { get; private set; }

    public BackendError(BackendErrorTypeKey type, string description)
    {
        this.type = type;
        this.errorDescription = description;
    }

    public BackendError(BackendErrorTypeKey type, string description, DateTime serverTime)
        : this(type, description)
    {
        this.serverTime = serverTime;
    }
    
    public BackendError(JsonData jsonData)
    {
        try
        {
            string sErrorKey = (string)jsonData["error"];
            type = (BackendErrorTypeKey)Enum.Parse(typeof(BackendErrorTypeKey), sErrorKey);
        }
        catch (KeyNotFoundException)
        {
            // Reached when "error" is absent. A response that serializes to exactly {} becomes
            // NO_RESPONSE, and anything else, such as {"code":5}, becomes MALFORMED_RESPONSE.
            string sJson = jsonData.ToJson();
            string sEmptyJson = "{}";
            bool isEmptyData = sJson == sEmptyJson;
            type = isEmptyData ? BackendErrorTypeKey.NO_RESPONSE : BackendErrorTypeKey.MALFORMED_RESPONSE;
        }
        catch (ArgumentException)
        {
            // Enum.Parse throws ArgumentException when the string names no member, so an
            // unrecognised error key maps to UNKNOWN.
            type = BackendErrorTypeKey.UNKNOWN;
        }

        try
        {
            DateTime dtServerTime = BackendServiceCallManager.ParseServerDateLocal(jsonData["serverTime"].ToString());
            serverTime = dtServerTime;
        }
        catch (Exception)
        {
            serverTime = DateTime.MinValue;
        }

        // The JSON path never fills in a description, so errors built here always report an empty
        // string.
        errorDescription = string.Empty;
    }
}
