// Stand-in for the ironSource ads SDK for Unity (global namespace: IronSource, IronSourceEvents, ...): an ads
// stand-in on this machine. Once initialised it reports a rewarded video ready; showing one opens it, closes it
// and rewards it through the static IronSourceEvents the game listens to. It offers the offerwall too: showing it
// opens it and the viewer closes it; no offer is completed there, so it credits nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

public class IronSourceError
{
	readonly int _code;
	readonly string _description;

	public IronSourceError(int errorCode, string errorDescription)
	{
		_code = errorCode;
		_description = errorDescription;
	}

	public int getErrorCode()
	{
		return _code;
	}

	public string getDescription()
	{
		return _description;
	}

	public override string ToString()
	{
		return _code + " : " + _description;
	}
}

public class IronSourcePlacement
{
	readonly string _placementName;

	public IronSourcePlacement(string placementName)
	{
		_placementName = placementName;
	}

	public string getPlacementName()
	{
		return _placementName;
	}
}

public class IronSourceConfig
{
	static IronSourceConfig _instance;

	public static IronSourceConfig Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new IronSourceConfig();
			}
			return _instance;
		}
	}

	// Whether offerwall credits are reported to the app (true) or only to a server.
	public bool clientSideCallbacks { get; private set; }

	public void setClientSideCallbacks(bool status)
	{
		clientSideCallbacks = status;
	}
}

// In the SDK this object receives the native callbacks; the events are static and raised by the agent.
public class IronSourceEvents : MonoBehaviour
{
	public static event Action onRewardedVideoAdOpenedEvent;
	public static event Action onRewardedVideoAdClosedEvent;
	public static event Action<bool> onRewardedVideoAvailabilityChangedEvent;
	public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
	public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;

	public static event Action onOfferwallOpenedEvent;
	public static event Action onOfferwallClosedEvent;
	public static event Action<bool> onOfferwallAvailableEvent;
	public static event Action<IronSourceError> onOfferwallShowFailedEvent;
	public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;
	public static event Action<IronSourceError> onGetOfferwallCreditsFailedEvent;

	internal static void RewardedVideoAdOpened() => onRewardedVideoAdOpenedEvent?.Invoke();
	internal static void RewardedVideoAdClosed() => onRewardedVideoAdClosedEvent?.Invoke();
	internal static void RewardedVideoAvailabilityChanged(bool available) => onRewardedVideoAvailabilityChangedEvent?.Invoke(available);
	internal static void RewardedVideoAdRewarded(IronSourcePlacement placement) => onRewardedVideoAdRewardedEvent?.Invoke(placement);
	internal static void RewardedVideoAdShowFailed(IronSourceError error) => onRewardedVideoAdShowFailedEvent?.Invoke(error);
	internal static void OfferwallAvailable(bool available) => onOfferwallAvailableEvent?.Invoke(available);
	internal static void OfferwallOpened() => onOfferwallOpenedEvent?.Invoke();
	internal static void OfferwallClosed() => onOfferwallClosedEvent?.Invoke();
	internal static void OfferwallShowFailed(IronSourceError error) => onOfferwallShowFailedEvent?.Invoke(error);
}

public interface IronSourceIAgent
{
	void onApplicationPause(bool pause);
	void setUserId(string userId);
	void setConsent(bool consent);
	string getAdvertiserId();
	void validateIntegration();
	void shouldTrackNetworkState(bool track);
	void init(string appKey);
	void showRewardedVideo();
	void showRewardedVideo(string placementName);
	bool isRewardedVideoAvailable();
	IronSourcePlacement getPlacementInfo(string placementName);
	void showOfferwall();
	void getOfferwallCredits();
}

public class IronSource
{
	static IronSourceIAgent _agent;

	public static IronSourceIAgent Agent
	{
		get
		{
			if (_agent == null)
			{
				_agent = new StandInAgent();
			}
			return _agent;
		}
	}

	class StandInAgent : IronSourceIAgent
	{
		const string DEFAULT_PLACEMENT = "DefaultRewardedVideo";

		string _appKey;
		string _userId;
		bool _consent;
		bool _paused;
		bool _trackNetworkState;
		string _advertiserId;

		bool initialized => !string.IsNullOrEmpty(_appKey);

		public void init(string appKey)
		{
			_appKey = appKey;
			IronSourceEvents.RewardedVideoAvailabilityChanged(isRewardedVideoAvailable());
			IronSourceEvents.OfferwallAvailable(initialized);
		}

		public void setUserId(string userId)
		{
			_userId = userId;
		}

		public void setConsent(bool consent)
		{
			_consent = consent;
		}

		public void shouldTrackNetworkState(bool track)
		{
			_trackNetworkState = track;
		}

		// Whether the app is in the background, as the SDK is told.
		public void onApplicationPause(bool pause)
		{
			_paused = pause;
		}

		// The integration check reports what this stand-in was given.
		public void validateIntegration()
		{
			Debug.Log("IronSource stand-in integration: appKey " + (initialized ? "set" : "missing")
				+ ", userId " + (string.IsNullOrEmpty(_userId) ? "missing" : "set")
				+ ", consent " + _consent + ", track network state " + _trackNetworkState);
		}

		// An advertising id for this install, made once.
		public string getAdvertiserId()
		{
			if (_advertiserId == null)
			{
				_advertiserId = Guid.NewGuid().ToString();
			}
			return _advertiserId;
		}

		public bool isRewardedVideoAvailable()
		{
			return initialized;
		}

		public void showRewardedVideo()
		{
			showRewardedVideo(DEFAULT_PLACEMENT);
		}

		// The ad opens, the viewer closes it at its end, and the reward for the placement is given.
		public void showRewardedVideo(string placementName)
		{
			if (!isRewardedVideoAvailable())
			{
				IronSourceEvents.RewardedVideoAdShowFailed(new IronSourceError(509, "No ads to show"));
				return;
			}
			IronSourceEvents.RewardedVideoAdOpened();
			IronSourceEvents.RewardedVideoAdClosed();
			IronSourceEvents.RewardedVideoAdRewarded(getPlacementInfo(placementName));
		}

		public IronSourcePlacement getPlacementInfo(string placementName)
		{
			return new IronSourcePlacement(string.IsNullOrEmpty(placementName) ? DEFAULT_PLACEMENT : placementName);
		}

		// The offerwall opens and the viewer closes it.
		public void showOfferwall()
		{
			if (!initialized)
			{
				IronSourceEvents.OfferwallShowFailed(new IronSourceError(509, "No offers to show"));
				return;
			}
			IronSourceEvents.OfferwallOpened();
			IronSourceEvents.OfferwallClosed();
		}

		// No offer is ever completed here, so there are no credits to report.
		public void getOfferwallCredits()
		{
		}
	}
}
