/*
 * Helpers that read the backend's friend JSON and merge it with Facebook profiles.
 * GenerateTPBUsers turns the friendInfo object into one user record per key, reading the season
 * and, when present, a nested event summary. GenerateFacebookPlayers then pairs each Facebook
 * profile with the record whose appId matches and keeps only records with a non-negative season
 * index.
 */
using System.Collections.Generic;
using SoltaVex.GenericStore;
using SoltaVex.ThirdParty.LitJson;

public class FacebookLeaderboardUtils
{
    public static double TryGetDouble(JsonData data, string keyName, double defaultIfKeyNotFound = 0)
    {
        double value = defaultIfKeyNotFound;
        // If the key is present but its text does not parse, TryParse writes 0 into value, so the
        // result is 0 rather than the default; TryGetInt behaves the same way.
        if (data.Keys.Contains(keyName))
        {
            double.TryParse(data[keyName].ToString(), out value);
        }
        return value;
    }

    public static int TryGetInt(JsonData data, string keyName, int defaultIfKeyNotFound = -1)
    {
        int value = defaultIfKeyNotFound;
        if (data.Keys.Contains(keyName))
        {
            int.TryParse(data[keyName].ToString(), out value);
        }
        return value;
    }

    public static string TryGetString(JsonData data, string keyName, string defaultIfKeyNotFound = "")
    {
        string value = defaultIfKeyNotFound;
        if (data.Keys.Contains(keyName))
        {
            value = data[keyName].ToString();
        }
        return value;
    }

    public static List<AbstractFacebookPlayer> GenerateFacebookPlayers(List<FacebookProfileData> profileList, List<TPBFacebookLeadeboardUserData> tpbUsers)
    {
        List<AbstractFacebookPlayer> players = new List<AbstractFacebookPlayer>();
        foreach (FacebookProfileData profile in profileList)
        {
            // Find returns the type's default when no record matches, and the next line treats
            // that as the friend having no backend user.
            TPBFacebookLeadeboardUserData userData = tpbUsers.Find((user) => user.appId == profile.appId);
            bool isValidTpbUser = userData != default(TPBFacebookLeadeboardUserData);
            // A season index of -1, which TryGetInt returns when the season key is missing, drops
            // the friend.
            isValidTpbUser &= userData.seasonIndex > -1;
            if (isValidTpbUser)
            {
                FacebookPlayer player = new FacebookPlayer(userData, profile);
                players.Add(player);
            }
        }
        return players;
    }

    public static List<TPBFacebookLeadeboardUserData> GenerateTPBUsers(JsonData source)
    {
        List<TPBFacebookLeadeboardUserData> tpbUsers = new List<TPBFacebookLeadeboardUserData>();
        var data = source["friendInfo"];
        if (data.Count > 0)
        {
            foreach (string key in data.Keys)
            {
                try
                {
                    var keyData = data[key];
                    int season = TryGetInt(keyData, "season");

                    EventSummaryState userEventData = null;
                    if (keyData.Keys.Contains("userData"))
                    {
                        JsonData userData = keyData["userData"];
                        // When userData arrives as a JSON array rather than an object it is not
                        // searched, and the entry is built from the season and key alone.
                        bool isRedundantArrayData = userData.GetJsonType() == JsonType.Array;
                        if (!isRedundantArrayData)
                        {
                            if (userData.Keys.Contains("eventSummaryState"))
                            {
                                JsonData eventData = userData["eventSummaryState"];

                                // The as cast yields null if the parsed result is not an
                                // EventSummaryState, which also leads to the season-only
                                // constructor.
                                userEventData = new JSONParser().RootDeserialize<JsonData>(eventData) as EventSummaryState;
                            }
                        }
                    }

                    TPBFacebookLeadeboardUserData currentTpbUserData = default(TPBFacebookLeadeboardUserData);
                    if (userEventData != null)
                    {
                        currentTpbUserData = new TPBFacebookLeadeboardUserData(userEventData, season, key);
                    }
                    else
                    {
                        currentTpbUserData = new TPBFacebookLeadeboardUserData(season, key);
                    }
                    tpbUsers.Add(currentTpbUserData);
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogWarningFormat("There was an error parsing user data. Continue parsing. \n {0}", e);
                }
            }
        }
        return tpbUsers;
    }

}
