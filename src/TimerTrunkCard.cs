/*
 * Drives the free timed trunk card. Once the configured interval has passed since the user's last
 * crate collection, it shows a claim button and a notification. Before that, it shows a progress
 * bar and a countdown that a coroutine updates once per second. Setup stores the crate and fills
 * the labels, then calls Refresh. Refresh restarts the countdown and runs again when the countdown
 * expires and after the reward dialog finishes. A press runs a server sync check and then the
 * cooldown check, and reports an OpenResult through the static OnTimerTrunkCardPressed event.
 */
using SoltaVex.Services.Localization;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimerTrunkCard : MonoBehaviour, IStoreTrunkCardDisplay
{
	/// <summary>
	/// Result passed to OnTimerTrunkCardPressed. Success means the trunk was opened, ClockError and
	/// ConnectionError come from the sync check, and Cooldown means the interval has not yet
	/// passed.
	/// </summary>
	public enum OpenResult
	{
		Success,
		ClockError,
		ConnectionError,
		Cooldown
	}

	[SerializeField]
	private Image _background;

	[SerializeField]
	private TextMeshProUGUI _cardQuantityText;

	[SerializeField]
	private TextMeshProUGUI _liquorQuantityText;

	[SerializeField]
	private Image _liquorIcon;

	[SerializeField]
	private TextMeshProUGUI _trunkNameText;

	[SerializeField]
	private Image _frameBackground;

	[SerializeField]
	private Image _trunkImage;

	[SerializeField]
	private Slider _progressBar;

	[SerializeField]
	private TextMeshProUGUI _timerText;

	/// <summary>
	/// A remaining fraction below this shows an empty bar. For example, with 0.015 and a 600 s
	/// interval, less than 9 s remaining shows 0.
	/// </summary>
	[SerializeField]
	[Range(0f, 1f)]
	private float _minPercentToShowProgress = 0.015f;

	[SerializeField]
	private GameObject _claimButton;

	[SerializeField]
	private Image _notificationImage;

	private SeasonData.SeasonalStoreCrateData _seasonalStoreCrateData;

	private Action<CrateData> _callback;

	/// <summary>
	/// The running countdown, kept so it can be stopped before a restart or on destroy.
	/// </summary>
	private Coroutine _updateCoroutine;

	/// <summary>
	/// Set when the card is pressed and cleared only when the open attempt reports a result, so
	/// presses in between are ignored.
	/// </summary>
	private bool _waitingForServerResponse;

	public static Action<TimerTrunkCard, OpenResult> OnTimerTrunkCardPressed;

	/// <summary>
	/// Passed to the server sync check as its dialog flag. The field is static, so it is shared by
	/// every card.
	/// </summary>
	public static bool showErrorDialogs = true;

	GameObject IStoreTrunkCardDisplay.gameObject
	{
		get
		{
			return base.gameObject;
		}
	}

	Transform IStoreTrunkCardDisplay.transform
	{
		get
		{
			return base.transform;
		}
	}

	public void Setup(SeasonData.SeasonalStoreCrateData crate, Action<CrateData> callback)
	{
		_seasonalStoreCrateData = crate;
		_callback = callback;
		string formattedNumber = FormattingUtilities.GetFormattedNumber(GetLiquorReward(), true, true, 0, true);
		_liquorQuantityText.text = string.Format("Up to {0}", formattedNumber);
		_liquorIcon.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.Liquor);
		int numberOfRewards = _seasonalStoreCrateData.crateData.numberOfRewards;
		_cardQuantityText.text = string.Format("x{0}", numberOfRewards);
		_background.sprite = DataManager.instance.storeConfigurationData.GetTrunkPanelBackingFromTrunkType(_seasonalStoreCrateData.crateData.crateType);
		_trunkNameText.text = _seasonalStoreCrateData.crateData.displayName;
		_frameBackground.sprite = DataManager.instance.coreConfigurationData.GetCharacterCardBackingMiniForCrateType(_seasonalStoreCrateData.crateData.crateType);
		_trunkImage.sprite = DataManager.instance.coreConfigurationData.timedTrunkIcon.asset;
		int num = 0;
		// Replaces the liquor label set above with the crate's GetMaxLiquor value.
		UpdateLiquorText();
		// Replaces the "x" count set above with the maximum card count.
		num = _seasonalStoreCrateData.crateData.GetMaxCards();
		if (num > 0)
		{
			_cardQuantityText.text = string.Format("Up to {0}!", num);
		}
		else
		{
			_cardQuantityText.text = "0";
		}
		Refresh();
	}

	public void OnScreenEnter()
	{
		Refresh();
	}

	public void OnDestroy()
	{
		if (_updateCoroutine != null)
		{
			StopCoroutine(_updateCoroutine);
			_updateCoroutine = null;
		}
	}

	public void Refresh()
	{
		Refresh(null);
	}

	public void Refresh(CrateDialog crateDialog)
	{
		// Stops any running countdown first, so at most one coroutine updates the bar.
		if (_updateCoroutine != null)
		{
			StopCoroutine(_updateCoroutine);
			_updateCoroutine = null;
		}
		DateTime lastCrateCollectTime = UserData.current.lastCrateCollectTime;
		float timerTrunkIntervalSeconds = DataManager.instance.storeConfigurationData.timerTrunkIntervalSeconds;
		// The trunk is claimable only when now is strictly later than the last collection plus the
		// interval. For example, with an interval of 3600 s, it becomes claimable more than 3600 s
		// after the last collection.
		if (TimerService.instance.now > lastCrateCollectTime.AddSeconds(timerTrunkIntervalSeconds))
		{
			_progressBar.gameObject.SetActive(value: false);
			_claimButton.SetActive(value: true);
			if (null != _notificationImage)
			{
				_notificationImage.gameObject.SetActive(value: true);
			}
		}
		else
		{
			_progressBar.gameObject.SetActive(value: true);
			_claimButton.SetActive(value: false);
			if (null != _notificationImage)
			{
				_notificationImage.gameObject.SetActive(value: false);
			}
			// A coroutine cannot start on an inactive object, so the countdown starts only while
			// the card is visible. OnScreenEnter calls Refresh again to start it later.
			if (base.gameObject.activeInHierarchy)
			{
				_updateCoroutine = StartCoroutine(FreeCrateUpdateSequence());
			}
		}
		UpdateLiquorText();
	}

	/// <summary>
	/// Only hides the notification. Refresh shows it again when the trunk becomes claimable.
	/// </summary>
	public void UpdateNotifications()
	{
		if (null != _notificationImage)
		{
			_notificationImage.gameObject.SetActive(value: false);
		}
	}

	public bool CompareCrateData(CrateData crateData)
	{
		// Compares the crate by reference and returns false before Setup has run.
		return _seasonalStoreCrateData != null && _seasonalStoreCrateData.crateData == crateData;
	}

	public CrateData GetCrateData()
	{
		return (_seasonalStoreCrateData != null) ? _seasonalStoreCrateData.crateData : null;
	}

	private IEnumerator FreeCrateUpdateSequence()
	{
		TimeSpan second = new TimeSpan(0, 0, 1);
		WaitForSeconds wait = new WaitForSeconds(1f);
		float interval = DataManager.instance.storeConfigurationData.timerTrunkIntervalSeconds;
		while (true)
		{
			// The remaining time is recomputed from the stored collection time on each tick, so a
			// change to that time is picked up within a second.
			TimeSpan remaining = UserData.current.lastCrateCollectTime.AddSeconds(interval) - TimerService.instance.now;
			if (remaining.TotalSeconds <= 0.0)
			{
				break;
			}
			// The bar shows the fraction of the interval still remaining, so it drains toward 0.
			// For example, 1800 s left of 3600 s gives 0.5.
			float num = (float)remaining.TotalSeconds / interval;
			_progressBar.value = ((!(num >= _minPercentToShowProgress)) ? 0f : num);
			_timerText.text = FormattingUtilities.GetFormattedFriendlyTime(remaining);
			yield return wait;
		}
		// When the time runs out, Refresh switches to the claim state and does not start a new
		// countdown.
		Refresh();
	}

	private void UpdateLiquorText()
	{
		int maxLiquor = _seasonalStoreCrateData.crateData.GetMaxLiquor();
		if (maxLiquor > 0)
		{
			_liquorQuantityText.text = string.Format("Up to {0}!", maxLiquor);
		}
		else
		{
			_liquorQuantityText.text = "0";
		}
	}

	/// <summary>
	/// Returns the largest maximum quantity among the liquor items in the crate contents, or 0 when
	/// there are none.
	/// </summary>
	private double GetLiquorReward()
	{
		double result = 0.0;
		foreach (WeightedCrateContents content in _seasonalStoreCrateData.crateData.contents)
		{
			if (content.item is LiquorsCrateItemData liquorsCrateItemData)
			{
				double maxRewardQuantity = liquorsCrateItemData.GetMaxRewardQuantity();
				if (maxRewardQuantity > result)
				{
					result = maxRewardQuantity;
				}
			}
		}
		return result;
	}

	public void OnCardPressed()
	{
		if (!_waitingForServerResponse)
		{
			_waitingForServerResponse = true;
			// The flag is cleared before the event fires, so a handler can press the card again.
			TryOpenTrunk(delegate(OpenResult openResult)
			{
				_waitingForServerResponse = false;
				OnTimerTrunkCardPressed?.Invoke(this, openResult);
			});
		}
	}

	private void TryOpenTrunk(Action<OpenResult> onComplete)
	{
		// The open attempt runs only after a successful sync. On failure, only ClockError and
		// ConnectionError are mapped to OpenResult values.
		ServerSyncChecker.DoCallbackIfSynced(delegate
		{
			AttemptOpenTrunk(onComplete);
		}, delegate(ServerSyncResult serverSyncResult)
		{
			if (onComplete != null)
			{
				switch (serverSyncResult)
				{
				case ServerSyncResult.ClockError:
					onComplete(OpenResult.ClockError);
					break;
				case ServerSyncResult.ConnectionError:
					onComplete(OpenResult.ConnectionError);
					break;
				}
			}
		}, showErrorDialogs);
	}

	public void AttemptOpenTrunk(Action<OpenResult> onComplete)
	{
		// The interval is truncated to whole seconds here, while Refresh uses the fractional
		// value. For example, 59.9 becomes 59.
		TimeSpan timeSpan = new TimeSpan(0, 0, (int)DataManager.instance.storeConfigurationData.timerTrunkIntervalSeconds);
		DateTime dateTime = UserData.current.lastCrateCollectTime.Add(timeSpan);
		// Unlike Refresh, a remaining time of exactly zero counts as ready.
		if ((dateTime - TimerService.instance.now).TotalSeconds <= 0.0)
		{
			ForceOpenTrunk();
			onComplete?.Invoke(OpenResult.Success);
		}
		else
		{
			onComplete?.Invoke(OpenResult.Cooldown);
		}
	}

	public void ForceOpenTrunk()
	{
		// Passes Refresh as the dialog callback, so the card updates its state after the reward
		// flow.
		ScreenManager.instance.RewardAndShowCrateDialog(_seasonalStoreCrateData.crateData, "Store", _seasonalStoreCrateData.crateData.crateType.ToString(), "Crate Reward", string.Empty, string.Empty, blockNextScreen: false, (Action)Refresh);
	}
}
