/*
 * Inspector asset holding the ad settings AdMediation reads: SDK keys and flags, the failsafe
 * timeout, the errors that still earn a reward, a map from triggers to placement names, ad bonus
 * durations and liquor video ad values. Most getters return the serialized value directly;
 * liquorVideoAdInterval switches to event data during a time-limited event, and uniqueUserId falls
 * back to the SDK advertiser ID until a delegate is set. The nested serializable types shape the
 * inspector lists for placements and rewardable errors.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

using Debug = System.Diagnostics.Debug;
using SoltaVex.Core;

[CreateAssetMenu(menuName = "Settings/Ad Mediation")]
public class AdMediationConfigurationData : ScriptableObject
{
    [Header("Mediation Settings")]
    [SerializeField] private string _ironSourceIosAppKey = string.Empty;
    [SerializeField] private string _ironSourceAndroidAppKey = string.Empty;
    [SerializeField] private bool _trackNetworkState = default;
    [SerializeField] private bool _validateIntegration = default;
    /// <summary>
    /// Seconds counted from when the ad opened; AdMediation subtracts the time already spent before
    /// waiting.
    /// </summary>
    [SerializeField] private float _failsafeTimeoutMaximumSeconds = 10;
    [SerializeField] private AdMediationErrors _adMediationErrorsToReward = default;

    [Header("Ad Placements")]
    [SerializeField]
    private AdPlacement[] _adPlacements = default;

    [Header("Ad Bonus Settings")]
    [SerializeField] private SerializableTimeSpan _maxBonusTime = default;
    [SerializeField] private SerializableTimeSpan _maxBonusDisplayOffset = default;
    [SerializeField] private SerializableTimeSpan _bonusIncrement = default;

    [Header("Liquor Video Ads")]
    [SerializeField] private SerializableTimeSpan _liquorVideoAdInterval = default;
    [SerializeField] private double _liquorVideoAdReward = 20;
    /// <summary>
    /// With a zero-based index the default of 3 is the fourth season.
    /// </summary>
    [SerializeField, Tooltip("Zero-based Season index")] private int _liquorVideoAdUnlockSeason = 3;

    public float failsafeTimeoutMaximumSeconds
    {
        get { return _failsafeTimeoutMaximumSeconds; }
    }

    public AdMediationErrors adMediationErrorsToReward
    {
        get { return _adMediationErrorsToReward; }
    }


    public TimeSpan maxBonusTime
    {
        get { return _maxBonusTime; }
    }

    public TimeSpan maxBonusDisplayOffset
    {
        get { return _maxBonusDisplayOffset; }
    }

    public TimeSpan bonusIncrement
    {
        get { return _bonusIncrement; }
    }

    /// <summary>
    /// Seconds; during a time-limited event the event data's interval is used instead of the
    /// serialized one.
    /// </summary>
    public double liquorVideoAdInterval
    {
        get
        {
            if (UserData.current.contentMode == UserData.Content.TimeLimitedEvent)
            {
                return DataManager.instance.eventData.liquorVideoAdInterval;
            }
            return _liquorVideoAdInterval.totalSeconds;
        }
    }

    public double liquorVideoAdReward
    {
        get
        {
            return _liquorVideoAdReward;
        }
    }

    public int liquorVideoAdUnlockSeason
    {
        get { return _liquorVideoAdUnlockSeason; }
    }

#pragma warning disable CS0618
    /// <summary>
    /// Null until SetUserIdentifierDelegate is called; AdMediation reads uniqueUserId during SDK
    /// setup, so the delegate only affects that id if it is set before Initialize.
    /// </summary>
    private Func<string> _getUserIdentifier;
    public string ironSourceAppKey
    {
        get
        {
            return _ironSourceAndroidAppKey;
        }
    }

    public string uniqueUserId
    {
        get
        {
            // Calls the delegate on every read, so it can return a different id each time.
            if (_getUserIdentifier == null)
            {
                return IronSource.Agent.getAdvertiserId();
            }

            return _getUserIdentifier();
        }
    }
#pragma warning restore CS0618

    public bool trackNetworkState
    {
        get
        {
            return _trackNetworkState;
        }
    }

    public bool validateIntegration
    {
        get
        {
            return _validateIntegration;
        }
    }

    public void SetUserIdentifierDelegate(Func<string> getUserIdentifierDelegate)
    {
        _getUserIdentifier = getUserIdentifierDelegate;
    }

    /// <summary>
    /// Returns the placement of the first entry whose trigger matches exactly; with duplicate
    /// triggers the first wins, and no match gives string.Empty.
    /// </summary>
    public string GetAdPlacementName(string trigger)
    {
        for (int placementIndex = 0; placementIndex < _adPlacements.Length; placementIndex++)
        {
            if (_adPlacements[placementIndex].trigger == trigger)
            {
                return _adPlacements[placementIndex].placementName;
            }
        }

        return string.Empty;
    }

    [Serializable]
    private class AdPlacement
    {
        [SerializeField] private string _trigger = string.Empty;
        [SerializeField] private string _placementName = string.Empty;

        public string trigger
        {
            get { return _trigger; }
        }

        public string placementName
        {
            get { return _placementName; }
        }
    }

    /// <summary>
    /// One inspector entry pairing an error with its reward flag; it prints like "[isRewarded:True]
    /// -1: message".
    /// </summary>
    [Serializable]
    public struct RewardableAdMediationError
    {
        [SerializeField] private AdMediation.AdMediationError _error;
        [SerializeField] private bool _isRewarded;

        public AdMediation.AdMediationError error
        {
            get { return _error; }
        }

        public bool isRewarded
        {
            get { return _isRewarded; }
        }

        public override string ToString()
        {
            return string.Format("[isRewarded:{0}] {1}", _isRewarded, _error.ToString());
        }
    }

    [Serializable]
    public struct AdMediationErrors : System.Collections.Generic.IEnumerable<RewardableAdMediationError>
    {
        [SerializeField] private RewardableAdMediationError[] _errors;

        public System.Collections.Generic.IEnumerable<RewardableAdMediationError> errors
        {
            get { return _errors; }
        }

        /// <summary>
        /// Matches on both code and description and also needs isRewarded; an equal entry with the
        /// flag off never matches. Example: a listed rewarded error with code 5 "No fill" does not
        /// match code 5 "No fill available".
        /// </summary>
        public bool IsErrorMessageRewardable(AdMediation.AdMediationError errorToReward)
        {
            foreach (var rewardedError in _errors)
            {
                if (errorToReward == rewardedError.error && rewardedError.isRewarded)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Lazily yields only the errors, dropping the flags.
        /// </summary>
        public System.Collections.Generic.IEnumerable<AdMediation.AdMediationError> adMediationErrors
        {
            get
            {
                foreach (var rewardedError in _errors)
                {
                    yield return rewardedError.error;
                }
            }
        }

        /// <summary>
        /// Yields the entries in inspector order.
        /// </summary>
        public IEnumerator<RewardableAdMediationError> GetEnumerator()
        {
            foreach (var rewardableError in _errors)
            {
                yield return rewardableError;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
