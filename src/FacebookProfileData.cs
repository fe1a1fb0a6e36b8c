/*
 * Read-only holder for a profile's id, name, picture URL and silhouette flag, filled by
 * FacebookConnectUtils.GetProfileData. The values are set only in the constructor.
 */
using Facebook.Unity;

public class FacebookProfileData
{
    public FacebookProfileData(string appId, string name, string pictureUrl, bool pictureIsSilhouette)
    {
        _appId = appId;
        _name = name;
        _pictureUrl = pictureUrl;
        _pictureIsSilhouette = pictureIsSilhouette;
    }

    public string appId
    {
        get { return _appId; }
    }

    public string name
    {
        get { return _name; }
    }

    public string pictureUrl
    {
        get { return _pictureUrl; }
    }

    public bool pictureIsSilhouette
    {
        get { return _pictureIsSilhouette; }
    }

    public override string ToString()
    {
        // Formats all four values into one bracketed line.
        return string.Format("FacebookProfileData  appId[{0}] name[{1}] pictureUrl[{2}] pictureIsSilhouette[{3}]", appId, name, pictureUrl, pictureIsSilhouette);
    }

    private string _appId;
    private string _name;
    private string _pictureUrl;
    private bool _pictureIsSilhouette;
}
