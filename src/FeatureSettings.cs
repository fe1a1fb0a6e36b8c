/*
 * Keeps one lazily created instance that maps each Feature to a flag. LoadFeatureSettings asks
 * BackendServiceCallManager for the switches, and ReadFeatures copies the features it recognises
 * into the map. GetFeature reads that map. SetFeature writes an entry directly, and a later load
 * overwrites it again if the reply names that feature.
 */
using System;
using System.Collections.Generic;
using SoltaVex.ThirdParty.LitJson;

/// <summary>
/// Switches for game features that the backend turns on or off (route getFeatureSettings). A
/// feature the backend does not name is off. The game can also switch one itself (e.g. when the
/// global leaderboard fails).
/// </summary>
public class FeatureSettings
{
    public enum Feature
    {
        NonFriendLeaderboardEnabled,
        NonFriendLeaderboardShow
    }

    private const string FEATURES_KEY = "features";

    private static FeatureSettings _instance;

    private readonly Dictionary<Feature, bool> _features = new Dictionary<Feature, bool>();

    public static FeatureSettings instance
    {
        get
        {
            if (_instance == null)
                _instance = new FeatureSettings();
            return _instance;
        }
    }

    public bool GetFeature(Feature feature)
    {
        bool value;
        // A feature with no entry reads as false, the same as one stored as false.
        return _features.TryGetValue(feature, out value) && value;
    }

    public void SetFeature(Feature feature, bool value)
    {
        _features[feature] = value;
    }

    /// <summary>
    /// Asks the backend for the feature switches; onComplete runs when they were read, onError
    /// when the call or the reply failed (the switches keep their values).
    /// </summary>
    public void LoadFeatureSettings(Action onComplete, Action onError)
    {
        // Catches exceptions thrown while starting the backend call and reports them through
        // onError.
        try
        {
            BackendServiceCallManager.instance.GetFeatureSettings(
                json =>
                {
                    bool read;
                    // A parse failure is logged and reported through onError. The read flag keeps
                    // onComplete outside this try, so an exception thrown by onComplete is not
                    // caught here and turned into onError.
                    try
                    {
                        ReadFeatures(json);
                        read = true;
                    }
                    catch (Exception e)
                    {
                        SoltaVex.Core.Debug.LogError("FeatureSettings: could not read the feature settings: " + e.Message);
                        read = false;
                    }
                    if (read)
                    {
                        if (onComplete != null)
                            onComplete();
                    }
                    else if (onError != null)
                    {
                        onError();
                    }
                },
                error =>
                {
                    SoltaVex.Core.Debug.LogError("FeatureSettings: the feature settings call failed: " + (error != null ? error.errorDescription : string.Empty));
                    if (onError != null)
                        onError();
                });
        }
        catch (Exception e)
        {
            SoltaVex.Core.Debug.LogError("FeatureSettings: the feature settings call failed: " + e.Message);
            if (onError != null)
                onError();
        }
    }

    private void ReadFeatures(JsonData json)
    {
        // A null or non-object reply changes nothing and still counts as read, so onComplete runs.
        if (json == null || !json.IsObject)
            return;
        // Accepts both {"features":{"NonFriendLeaderboardShow":true}} and
        // {"NonFriendLeaderboardShow":true}.
        JsonData features = json.Keys.Contains(FEATURES_KEY) && json[FEATURES_KEY] != null && json[FEATURES_KEY].IsObject ? json[FEATURES_KEY] : json;
        foreach (Feature feature in Enum.GetValues(typeof(Feature)))
        {
            // The JSON key must be the enum member's name.
            string key = feature.ToString();
            if (!features.Keys.Contains(key) || features[key] == null)
                continue;
            JsonData value = features[key];
            // true, nonzero numbers (e.g. 1) and "TRUE" in any case give true. 0 or any other
            // string gives false. Other kinds, such as 1.5, leave the entry unchanged.
            if (value.IsBoolean)
                _features[feature] = (bool)value;
            else if (value.IsNatural)
                _features[feature] = (long)value != 0;
            else if (value.IsString)
                _features[feature] = string.Equals((string)value, "true", StringComparison.OrdinalIgnoreCase);
        }
    }
}
