/*
 * Shows leaderboard reward tiers for the current event. Setup adds the theme background,
 * instantiates the leaderboard panel inside a hidden container and requests entries for the
 * current UTC time. The success callback works out the player's reward tier, renders the tiers and
 * the player footer, then reveals the container. On error, a basic dialog shows the message and
 * this dialog closes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using SoltaVex;

public class LeaderboardRewardsDialog : DialogBase 
{
	[SerializeField] RewardsTiersDisplay _rewardsTiersDisplay;
	[SerializeField] Transform _backgroundContainer;
	[SerializeField] Button _exitButton;

	[SerializeField] GameObject _leaderboardPanelPrefab;
	[SerializeField] Transform _leaderboardPanelContainer;
	GameObject _leaderboardPanel;
	GlobalEventLeaderboardPanel _globalEventLeaderboardPanel;

	public void Setup()
	{
		var background = DataManager.instance.eventData.themeSettings.leaderboardBackgroundPrefab;
		if(background != null)
		{
			Instantiate(background, _backgroundContainer);
		}

		_leaderboardPanel = Instantiate(_leaderboardPanelPrefab, _leaderboardPanelContainer, false);
		_globalEventLeaderboardPanel = _leaderboardPanel.GetComponent<GlobalEventLeaderboardPanel>();
		// The container is kept hidden until results arrive, so the panel is shown only once it
		// has data.
		_leaderboardPanelContainer.gameObject.SetActive(false);

		_exitButton.onClick.AddListener(Close);

		GlobalLeaderboardService.instance.RequestLeaderboardEntries
		(
			OnPlayersRecieved,
			OnPlayersError,
			LeaderboardDateTargets.UtcNow
		);
	}

	void OnPlayersRecieved(GlobalLeaderboardPlayerProvider playerProvider, LeaderboardResults results)
	{
		// With no reward settings, the tier stays at its default value and tiersData is passed on
		// as null.
		var activeTier = default(ActiveRewardTier);
		var tiersData = DataManager.instance.eventData.milestoneSettings.leaderboardRewards;
		var hasRewardData = tiersData != null;
		if(hasRewardData)
		{
			activeTier = tiersData.GetReward(results.numberOfRankedEntries, results.activeEntry.rank);
		}

		//Format and convert	
		var activePlayerData = LeaderboardUtils.GenerateLeaderboardEntryData
		(
			playerProvider.activePlayer,
			results.activeEntry,
			LeaderboardType.GlobalEvent,
			activeTier,
			UserData.Content.TimeLimitedEvent
		);

		_rewardsTiersDisplay.RenderTiers(activePlayerData, tiersData, results.numberOfRankedEntries);
		_globalEventLeaderboardPanel.RenderEntry(activePlayerData, AbstractLeaderboardPanel.Type.UserFooter);

		_leaderboardPanelContainer.gameObject.SetActive(true);
	}
	
	void OnPlayersError(LeaderboardServiceError error)
	{
		ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (dialog) =>
		{
			dialog.Initialize("ERROR", error.message, DataManager.instance.uiLocalizationSettings.okButton, null, null);
			// Closing happens inside the callback, after the error dialog has been created.
			Close();
		});
	}	
}
