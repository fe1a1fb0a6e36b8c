/*
 * Builds a support link that carries device, app and player details, and opens it from the
 * dialog's contact button. GetZenDeskUrl joins escaped query parameters, reading or creating the
 * stored user record, and puts the serialized base URL in front of them. HandleContactClicked
 * opens the result only when it is non-empty.
 */
using SoltaVex.GenericStore;
using UnityEngine;
using UnityEngine.UI;

public class BanDialog : DialogBase
{
    [SerializeField] string _zenDeskURL;
    [SerializeField] Button _contactBtn;

    void Start()
    {
        if (_contactBtn != null)
        {
            _contactBtn.onClick.AddListener(HandleContactClicked);
        }
    }

    public void HandleContactClicked()
    {
        string banURL = GetZenDeskUrl();
        if (!string.IsNullOrEmpty(banURL))
        {
            Application.OpenURL(banURL);
        }
    }

    /// <summary>
    /// Constructs a URL with necessary user data pre-seeded into the ZenDesk Ban Tool
    /// </summary>
    /// <returns>The non-empty ZenDesk URL on success or an empty string on failure</returns>
    public string GetZenDeskUrl()
    {
        // -- Create Platform string
        string platformString = string.Empty;
        // Editor is checked first, so play mode reports editor whatever the build target is; any
        // other platform leaves the value empty.
        if (Application.isEditor)
        {
            platformString = "editor";
        }
        else if (Application.platform == RuntimePlatform.Android)
        {
            platformString = "android";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            platformString = "ios";
        }

        // -- Create URL
        string zenDeskURL = string.Empty;
        zenDeskURL += "deviceModel=" + WWW.EscapeURL(SystemInfo.deviceModel) + "&";
        zenDeskURL += "deviceOS=" + WWW.EscapeURL(SystemInfo.operatingSystem) + "&";
        zenDeskURL += "version=" + WWW.EscapeURL(Application.version) + "&";

        // get user properties
        var storedUser = GenericStore.instance.Get<User>(() => { return new User(); }, "user");
        // A missing record is replaced and saved under the same "user" key, so later reads find
        // it.
        if (storedUser == null)
        {
            storedUser = new User();
            GenericStore.instance.Set<User>("user", storedUser);
        }

        zenDeskURL += "platformId=" + WWW.EscapeURL(storedUser.playerId) + "&";

        // platform is the last fixed parameter and has no trailing ampersand; the optional
        // parameters after it add their own leading &.
        zenDeskURL += "platform=" + WWW.EscapeURL(platformString);

        var gameServiceId = GenericStore.instance.gameServicesID;
        if (!string.IsNullOrEmpty(gameServiceId))
        {
            zenDeskURL += "&gameServiceId=" + WWW.EscapeURL(gameServiceId);
        }

        if (storedUser.purchased)
        {
            zenDeskURL += "&mvp=yes";
        }

        // The base URL is checked only after the parameters are built; when it is empty, nothing
        // is returned except the empty string.
        if (string.IsNullOrEmpty(_zenDeskURL))
        {
            Debug.LogError("The URL of ZenDesk for Ban Tool is not configured, please check the BanDialog in Loading scene");
            return string.Empty;
        }

        // The parameters are appended to _zenDeskURL with no separator added, so the configured
        // base must end where the query string begins, for example with a question mark.
        return _zenDeskURL + zenDeskURL;
    }

    /// <summary>
    /// This empty override replaces the base class Update, so the dialog does nothing per frame.
    /// </summary>
    protected override void Update()
    {

    }
}
