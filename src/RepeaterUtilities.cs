/*
 * Stateless helpers for repeater characters, which pay a reward each time a timed cycle ends. A
 * cycle's length is the role data's base collect time divided by the character's level-based
 * reduction multiplier. Remaining time is counted from the start time stored on the Character for
 * the given content mode. Collection first passes a server sync check, then pays the reward for
 * the character's level, restarts the timer and raises onRepeaterCollected. Helpers that move a
 * start time back raise onRepeaterTimeUpdated.
 */
using System;
using UnityEngine;

public static class RepeaterUtilities {
	public enum RepeaterCollectResult
	{
		Success,
		ClockError,
		ConnectionError,
		Cooldown
	}

	/// <summary>
	/// Raised after a collection, with the character data and the quantity paid.
	/// </summary>
	public static event Action<CharacterData, double> onRepeaterCollected;
	/// <summary>
	/// Raised when ForceRepeaterReadyToCollect or SimulateTime shifts a start time.
	/// </summary>
	public static event Action<CharacterData> onRepeaterTimeUpdated;

	public static bool IsCharacterRepeater(CharacterData characterData)
	{
		return characterData.characterRoleType == CharacterRoleType.Repeater;
	}

	public static bool IsRepeaterStarted(CharacterData characterData, UserData.Content contentMode)
	{
		var isStarted = false;
		var character = GetCharacter(characterData, contentMode);
		if (character != null)
			isStarted = character.GetRepeaterStartTimeUtc() != DateTime.MinValue;

		return isStarted;
	}

	public static bool IsRepeaterReadyToCollect(CharacterData characterData, UserData.Content contentMode)
	{
		var isStarted = IsRepeaterStarted(characterData, contentMode);
		// The started check comes first because a timer that was never started reports
		// TimeSpan.MinValue as remaining time, which would otherwise read as ready.
		var isReadyToCollect = isStarted && GetRepeaterRemainingTime(characterData, contentMode).TotalSeconds <= 0;
		return isReadyToCollect;
	}
	
	/// <summary>
	/// Looks the character up in the progress data for the given content mode; returns null when no
	/// matching Character is found there.
	/// </summary>
	static Character GetCharacter(CharacterData characterData, UserData.Content contentMode)
	{
		UserProgressData userProgress = UserData.current.GetUserProgressDataFromContent(contentMode);
		var character = userProgress.GetUpgradeableFromData(UpgradeableType.Character, characterData) as Character;
		return character;
	}
	
	public static TimeSpan GetRepeaterTotalTime(CharacterData characterData, UserData.Content contentMode)
	{
		var totalTime = new TimeSpan();

		var isRepeater = IsCharacterRepeater(characterData);
		if (isRepeater)
		{
			var repeaterData = characterData.characterRoleData as RepeaterData;
			var baseCollectTime = repeaterData.baseCollectTime;

			var character = GetCharacter(characterData, contentMode);
			if (character == null)
				totalTime = TimeSpan.FromSeconds(baseCollectTime.TotalSeconds);
			else
			{
				var reductionMultiplier = characterData.GetTimerReductionMultiplier(character.level);
				// For example, a 600 s base time with multiplier 2 gives 300 s. Without a
				// Character the unreduced base time is used, and non-repeaters get zero.
				var reducedCollectTime = baseCollectTime.TotalSeconds / reductionMultiplier;
				totalTime = TimeSpan.FromSeconds(reducedCollectTime);
			}
		}

		return totalTime;
	}
	
	public static TimeSpan GetRepeaterRemainingTime(CharacterData characterData, UserData.Content contentMode)
	{
		// TimeSpan.MinValue is returned for non-repeaters and for timers not yet started.
		var remainingTime = TimeSpan.MinValue;

		var isRepeater = IsCharacterRepeater(characterData);
		if (isRepeater)
		{
			var isStarted = IsRepeaterStarted(characterData, contentMode);

			if (isStarted)
			{
				var repeaterData = characterData.characterRoleData as RepeaterData;
				var baseCollectTime = repeaterData.baseCollectTime;
				var reductionMultiplier = characterData.GetTimerReductionMultiplier(GetCharacter(characterData, contentMode).level);
				var reducedCollectTime = baseCollectTime.TotalSeconds / reductionMultiplier;
				var collectTimeUtc = GetRepeaterStartTimeUtc(characterData, contentMode).AddSeconds(reducedCollectTime);
				// Negative once the cycle is over: a 300 s cycle started 320 s ago gives -20 s.
				remainingTime = collectTimeUtc - TimerService.instance.utcNow;
			}
		}

		return remainingTime;
	}
	
	public static DateTime GetRepeaterStartTimeUtc(CharacterData characterData, UserData.Content contentMode)
	{
		var startTimeUtc = DateTime.MinValue;

		var character = GetCharacter(characterData, contentMode);
		if (character != null)
			startTimeUtc = character.GetRepeaterStartTimeUtc();

		return startTimeUtc;
	}
	
	public static DateTime GetRepeaterCompleteTimeUtc(CharacterData characterData, UserData.Content contentMode)
	{
		var startTimeUtc = GetRepeaterStartTimeUtc(characterData, contentMode);
		var totalCollectTime = GetRepeaterTotalTime(characterData, contentMode);
		// Start time plus cycle length; for an unstarted timer this counts from DateTime.MinValue.
		var completionTimeUtc = startTimeUtc.AddSeconds(totalCollectTime.TotalSeconds);
		return completionTimeUtc;
	}
	
	public static double GetRepeaterCompletePercent(CharacterData characterData, UserData.Content contentMode)
	{
		var totalCollectSeconds = GetRepeaterTotalTime(characterData, contentMode).TotalSeconds;
		var remainingSeconds = GetRepeaterRemainingTime(characterData, contentMode).TotalSeconds;
		// Fraction of the cycle elapsed: with 300 s total and 75 s remaining it gives 0.75, and
		// past completion the negative remaining time pushes it above 1.
		var completePercent = (totalCollectSeconds - remainingSeconds) / totalCollectSeconds;
		return completePercent;
	}

	public static CrateItemDataBase GetRepeaterReward(CharacterData characterData, int upgradeLevel)
	{
		CrateItemDataBase crateItemData = null;
		
		var isRepeater = IsCharacterRepeater(characterData);
		if (isRepeater)
		{
			// Null when the level has no perk or the perk is not a RepeaterUpgradePerk.
			var upgradePerk = GetUpgradePerkForLevel(characterData, upgradeLevel) as RepeaterUpgradePerk;
			if (upgradePerk != null)
			{
				crateItemData = upgradePerk.reward;
			}
		}

		return crateItemData;
	}

	public static Sprite GetRepeaterRewardIcon(CharacterData characterData, int upgradeLevel)
	{
		Sprite icon = null;
		
		var isRepeater = IsCharacterRepeater(characterData);
		if (isRepeater)
		{
			var upgradePerk = GetUpgradePerkForLevel(characterData, upgradeLevel) as RepeaterUpgradePerk;
			if (upgradePerk != null)
			{
				icon = DataManager.instance.coreConfigurationData.artConfigurationData.GetRepeaterRewardIcon(upgradePerk.reward);
			}
		}

		return icon;
	}

	public static Sprite GetRepeaterRewardIconWithWhiteOutline(CharacterData characterData, int upgradeLevel)
	{
		Sprite icon = null;
		
		var isRepeater = IsCharacterRepeater(characterData);
		if (isRepeater)
		{
			var upgradePerk = GetUpgradePerkForLevel(characterData, upgradeLevel) as RepeaterUpgradePerk;
			if (upgradePerk != null)
			{
				icon = DataManager.instance.coreConfigurationData.artConfigurationData.GetRepeaterRewardIconWithWhiteOutline(upgradePerk.reward);
			}
		}

		return icon;
	}

	public static void ForceRepeaterReadyToCollect(CharacterData characterData, UserData.Content contentMode)
	{
		var isRepeater = IsCharacterRepeater(characterData);
		// Only repeaters that are not already ready are changed.
		var isReady = IsRepeaterReadyToCollect(characterData, contentMode);
		if (isRepeater && !isReady)
		{
			UserProgressData userProgress = UserData.current.GetUserProgressDataFromContent(contentMode);
			var character = userProgress.GetUpgradeableFromData(UpgradeableType.Character, characterData) as Character;
			if (character != null)
			{
				character.StartRepeater();
				
				var totalTime = GetRepeaterTotalTime(characterData, contentMode);
				// The cast drops fractional seconds, so 299.6 s becomes 299.
				var totalTimeInSeconds = (int)totalTime.TotalSeconds;
				// After the restart, the start time is moved back by one full cycle from wherever
				// StartRepeater set it.
				character.AdjustRepeaterStartTime(-totalTimeInSeconds);

				if(onRepeaterTimeUpdated != null)
					onRepeaterTimeUpdated(characterData);
			}
		}
	}
	
	/// <summary>
	/// The collection runs only when ServerSyncChecker reports sync. Clock and connection errors
	/// are mapped to the matching results, and any other sync result does not call onComplete.
	/// </summary>
	public static void TryCollectFromRepeater(CharacterData characterData, UserData.Content contentMode, Action<RepeaterCollectResult> onComplete, bool showErrorDialogs = true)
	{
		ServerSyncChecker.DoCallbackIfSynced(() => {
			InternalTryCollectFromRepeater(characterData, contentMode, onComplete);
		}, (ServerSyncResult serverSyncResult) => {
			if (onComplete != null)
			{
				switch (serverSyncResult)
				{
					case ServerSyncResult.ClockError:
						onComplete(RepeaterCollectResult.ClockError);
						break;
					case ServerSyncResult.ConnectionError:
						onComplete(RepeaterCollectResult.ConnectionError);
						break;
				}
			}
		}, showErrorDialogs);
	}
	
	static void InternalTryCollectFromRepeater(CharacterData characterData, UserData.Content contentMode, Action<RepeaterCollectResult> onComplete)
	{
		// A timer still counting down yields Cooldown and pays nothing.
		var isCollectable = IsRepeaterReadyToCollect(characterData, contentMode);
		if (isCollectable)
		{
			ForceCollectFromRepeater(characterData, contentMode);
			if (onComplete != null)
				onComplete(RepeaterCollectResult.Success);
		} else {
			if (onComplete != null)
				onComplete(RepeaterCollectResult.Cooldown);
		}
	}

	static void ForceCollectFromRepeater(CharacterData characterData, UserData.Content contentMode)
	{
		var rewardQuantity = 0.0;
		var character = GetCharacter(characterData, contentMode);
		if (character != null)
		{
			var reward = GetRepeaterReward(characterData, character.level);
			// The quantity is read once and used both for the payout and for the
			// onRepeaterCollected event.
			rewardQuantity = reward.GetRewardItemQuantity();
			reward.RewardPlayer(rewardQuantity, "Repeater", reward.GetRewardName(), "repeater", character.characterDataName);
				
			character.StartRepeater();
				
			if (onRepeaterCollected != null)
				onRepeaterCollected(characterData, rewardQuantity);
		}
	}

	/// <summary>
	/// Moves each started repeater's start time back by the given seconds, so positive values bring
	/// completion closer; uses the current content mode.
	/// </summary>
	public static void SimulateTime(int seconds) {
		var repeaterCharacters = UserData.current.characters;
		foreach(var character in repeaterCharacters) {
			var charData = character.characterData;
			var isRepeater = RepeaterUtilities.IsCharacterRepeater(charData);
			var hasStarted = RepeaterUtilities.IsRepeaterStarted(charData, UserData.current.contentMode);
			if(isRepeater && hasStarted) {
				character.AdjustRepeaterStartTime(-seconds);
				if(onRepeaterTimeUpdated != null) {
					onRepeaterTimeUpdated(charData);
				}
			}
		}
	}
	
	static IUpgradePerk GetUpgradePerkForLevel(CharacterData characterData, int upgradeLevel)
	{
		IUpgradePerk upgradePerk = null;
		
		var repeaterData = characterData.characterRoleData as RepeaterData;
		var upgradePerks = repeaterData.GetUpgradeBonuses();

		// Levels are 1-based against a 0-based list, and level 0 or below maps to index 0. For
		// example, level 3 uses entry 2, and a level past the end of the list returns null.
		var useUpgradeLevel = Mathf.Max(upgradeLevel - 1, 0);
		if (upgradePerks.Count > useUpgradeLevel)
		{
			upgradePerk = upgradePerks[useUpgradeLevel];
		}

		return upgradePerk;
	}
}
