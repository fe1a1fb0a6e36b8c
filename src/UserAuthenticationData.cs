/*
 * Holds the identifiers used to authenticate a player with the backend: game service name and ID,
 * advertising ID, platform, platform ID and a cached UID. Every field starts as an empty string
 * and each setter turns null into an empty string. The getters therefore never return null, and
 * callers can test them with string.IsNullOrEmpty.
 */
using System.Linq;

public class UserAuthenticationData
{
    private string _gameServiceName;
    private string _gameServiceId;
    private string _adId;
    private string _platform;
    private string _platformId;
    private string _cachedUid;

    public UserAuthenticationData()
    {
        _gameServiceName = string.Empty;
        _gameServiceId = string.Empty;
        _adId = string.Empty;
        _platform = string.Empty;
        _platformId = string.Empty;
        _cachedUid = string.Empty;
    }

    public string gameServiceName
    {
        get { return _gameServiceName; }
        set { _gameServiceName = value == null ? string.Empty : value; }
    }

    public string gameServiceId
    {
        get { return _gameServiceId; }
        set { _gameServiceId = value == null ? string.Empty : value; }
    }

    public string adId
    {
        get { return _adId; }
        set { _adId = value == null ? string.Empty : value; }
    }

    public string platform
    {
        get { return _platform; }
        set { _platform = value == null ? string.Empty : value; }
    }

    public string platformId
    {
        get { return _platformId; }
        set { _platformId = value == null ? string.Empty : value; }
    }
    public string cachedUid
    {
        get { return _cachedUid; }
        set { _cachedUid = value == null ? string.Empty : value; }
    }

    /// <summary>
    /// Labels and values are separate array items joined by ", ", giving for example "platform:,
    /// ios, platformId:, 42". cachedUid is left out.
    /// </summary>
    public override string ToString()
    {
        string[] array = new string[]{ "gameServiceName:", this.gameServiceName, "gameServiceId:", this.gameServiceId, "adId:", this.adId, "platform:", this.platform, "platformId:", this.platformId };
        return string.Join(", ", array, 0, array.Length);
    }
}
