/*
 * Leaderboard panel for a Facebook friend entry. It hides the rank, shows the friend's season
 * instead, and uses the friends style for other players in a player list.
 */
using System;
using TMPro;
using UnityEngine;

public class FacebookFriendsLeaderboardPanel : AbstractFacebookLeaderboardPanel
{
	[SerializeField]
	private TextMeshProUGUI _seasonText;

	/// <summary>
	/// seasonIndex is zero-based, so index 0 fills the configured format with 1.
	/// </summary>
	private static string GetSeasonLocalization(int seasonIndex)
	{
		return DataManager.instance.facebookFriendsConfigurationData.friendsListSeasonFormat.FormatLocalized(new object[]
		{
			seasonIndex + 1
		});
	}

	/// <summary>
	/// Only player-list entries that are not the active player get the friends style; every other
	/// combination uses the user style.
	/// </summary>
	protected override AbstractLeaderboardPanel.PanelStyle GetPanelStyle(AbstractLeaderboardPanel.Type panelType, LeaderboardEntryRenderData entryRenderData)
	{
		if (panelType == AbstractLeaderboardPanel.Type.PlayerList && !entryRenderData.isActivePlayer)
		{
			return DataManager.instance.leaderboardConfigurationData.leaderboardFriendsPanelStyle;
		}
		return DataManager.instance.leaderboardConfigurationData.leaderboardUserPanelStyle;
	}

	protected override void RenderFacebokPlayer(AbstractFacebookPlayer facebookPlayerData)
	{
		base.RenderFacebokPlayer(facebookPlayerData);
        // Runs after the base render, so hiding the rank container is the last change made to it
        // here.
        _rankContainer.SetActive(false);

        _seasonText.text = GetSeasonLocalization(facebookPlayerData.seasonIndex);
    }
}
