/*
 * Loads legacy user data from the backend, keyed by the player ID and the advertising ID, and
 * converts the response into a GSObject. The ID getters are passed through
 * ThreadUtility.RunOnMainThread.
 */
using UnityEngine;
using System;
using SoltaVex.Services.PlayerID;
using SoltaVex.GenericStore;
using SoltaVex.Services;
using SoltaVex.ThirdParty.LitJson;
using SoltaVex.Core;

public class LegacyBackendServicesWrapper
{
    static Func<string> GetPlayerID = () => { return PlayerID.GetPlayerID(); };
    static Func<string> GetIDFA = () => { return PlayerID.GetAdvertisingID(); };

    public LegacyBackendServicesWrapper()
    {}

    /// <summary>
    /// The callback receives either the parsed object with a null error, or null with an error. An
    /// unreadable or missing userData value gives UnexpectedFormat, and a backend failure gives
    /// LoadFailed with the backend's description.
    /// </summary>
    public void Load(Action<GSObject, GSError> onComplete)
    {
        BackendServiceCallManager.instance.LoadLegacyUserData(
            ThreadUtility.RunOnMainThread(GetPlayerID),
            ThreadUtility.RunOnMainThread(GetIDFA),
            (JsonData data) =>
            {
                JSONParser parser = new JSONParser();

                GSObject userData = null;

                try
                {
                    userData = parser.RootDeserialize(data["userData"]);

                    if (userData != null)
                    {
                        onComplete(userData, null);
                    }
                    else
                    {
                        onComplete(null, new GSError(GSErrorType.UnexpectedFormat, "Can't deserialize response from userData key."));
                    }
                }
                catch(Exception)
                {
                    onComplete(null, new GSError(GSErrorType.UnexpectedFormat, "Can't deserialize response from userData key."));
                }
            },
            (BackendError error) =>
            {
                onComplete(null, new GSError(GSErrorType.LoadFailed, error.errorDescription));
            });
    }
}
