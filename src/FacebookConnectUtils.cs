/*
 * Helpers for Facebook SDK Graph API work. They hold the profile field list to request and an API
 * root built from the SDK's Graph API version. They also turn a profile result dictionary into
 * FacebookProfileData, detect failed Graph results and look up permissions on the current access
 * token.
 */
using System.Collections.Generic;

using Facebook.Unity;

public class FacebookConnectUtils
{
    public const string PROFILE_FIELDS = "id,name,picture{url,is_silhouette,width,height}";

    public static string API_ROOT = "https://graph.facebook.com/" + FB.GraphApiVersion;

    /// <summary>
    /// Expects id, name, picture.data.url and picture.data.is_silhouette; a missing key throws from
    /// the indexer. An is_silhouette value that does not parse as a bool leaves the flag false.
    /// </summary>
    public static FacebookProfileData GetProfileData(IDictionary<string, object> profileData)
    {
        string appId = null;
        string name = null;
        string pictureUrl = null;
        bool pictureIsSilhouette = false;

        appId = profileData["id"].ToString();
        name = profileData["name"].ToString();

        IDictionary<string, object> picture = GetInnerDictionary("picture", profileData);
        IDictionary<string, object> pictureData = GetInnerDictionary("data", picture);
        pictureUrl = pictureData["url"].ToString();
        bool.TryParse(pictureData["is_silhouette"].ToString(), out pictureIsSilhouette);

        return new FacebookProfileData(appId, name, pictureUrl, pictureIsSilhouette);
    }

    public static bool GraphResultHasErrors(IGraphResult result)
    {
        if (result == null)
        {
            return true;
        }

        if (!string.IsNullOrEmpty(result.Error))
        {
            return true;
        }

        return false;
    }

    public static IDictionary<string, object> GetInnerDictionary(string key, IDictionary<string, object> dictionary)
    {
        // Returns null when the value is not a dictionary, because of the as cast.
        return dictionary[key] as IDictionary<string, object>;
    }

    public static bool HasPermission(string permission)
    {
        // Linear search for an exact, case-sensitive match against the current token's granted
        // permissions.
        foreach (string perm in AccessToken.CurrentAccessToken.Permissions)
        {
            if (perm == permission)
            {
                return true;
            }
        }

        return false;
    }
}
