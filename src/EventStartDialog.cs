/*
 * Presents the event start dialog, filling its texts and reward cards from the event data and
 * storing a callback to run when the player confirms. When the event has no leaderboard rewards,
 * that section is hidden and the dialog is shrunk to a configured height. Otherwise the section is
 * shown at the taller height.
 */
using System;
using TMPro;
using UnityEngine;

public class EventStartDialog : DialogBase
{
    [SerializeField] private TextMeshProUGUI _titleText = null;
	[SerializeField] private TextMeshProUGUI _contentText = null;
    [SerializeField] private TextMeshProUGUI _leaderboardRewardsText = null;
	[SerializeField] private TextMeshProUGUI _cancelButtonText = null;
	[SerializeField] private TextMeshProUGUI _okButtonText = null;
    [SerializeField] private CardGroupRenderer _cardGroupRenderer = null;
    [SerializeField] private CardGroupRenderer _leaderboardCardGroupRenderer = null;
    /// <summary>
    /// Heights applied to the dialog's rect depending on whether leaderboard rewards are shown; the
    /// width is kept as it is.
    /// </summary>
    [SerializeField] private float _heightWithoutLeaderboardRewards;
    [SerializeField] private float _heightWithLeaderboardRewards;
    [SerializeField] private RectTransform _dialogRectTransform = null;
    private Action _startCallback;

    public void Initialize(Action startCallback)
	{
		SetTextValues();
	    CreateRewardCards();

	    _startCallback = startCallback;

	    if (DataManager.instance.eventData.milestoneSettings.HasLeaderboardRewards() == false)
	    {
		    _leaderboardCardGroupRenderer.gameObject.SetActive(false);
		    _leaderboardRewardsText.gameObject.SetActive(false);
		    _dialogRectTransform.sizeDelta = new Vector2(_dialogRectTransform.sizeDelta.x, _heightWithoutLeaderboardRewards);
	    }
	    else
	    {
		    _leaderboardCardGroupRenderer.gameObject.SetActive(true);
		    _leaderboardRewardsText.gameObject.SetActive(true);
		    _dialogRectTransform.sizeDelta = new Vector2(_dialogRectTransform.sizeDelta.x, _heightWithLeaderboardRewards);
	    }
	}

	public void OnEventButtonClicked()
    {
	    // Initialize must have run first to set this callback, which runs before the dialog
	    // closes.
	    _startCallback();
        Close();
    }

	private void SetTextValues()
    {
	    var localization = DataManager.instance.eventData.localizationSettings;
        _titleText.text = localization.displayName;
	    _contentText.text = localization.eventStartDescription;
	    _cancelButtonText.text = localization.noThanks;
	    _okButtonText.text = localization.letsGo;
        _leaderboardRewardsText.text = DataManager.instance.uiLocalizationSettings.leaderboardRewards;
    }

    private void CreateRewardCards()
    {
        var eventData = DataManager.instance.eventData;
        var milestones = eventData.milestoneSettings.milestones;
        // Quantities are generated just before the featured rewards are read for rendering.
        milestones.GenerateFeaturedRewardQuantities();
        _cardGroupRenderer.Render(milestones.GetFeaturedRewards());

        var leaderboardRewards = eventData.milestoneSettings.leaderboardRewards;
        // This null check is separate from HasLeaderboardRewards, which decides visibility in
        // Initialize.
        if (leaderboardRewards != null)
        {
            leaderboardRewards.GenerateRewardQuantities();
            var rewards = leaderboardRewards.GetFeaturedRewards();
            // Unlike the milestone cards, these cards are rendered with the player's permanent
            // progress and the leaderboard fallback generator.
            _leaderboardCardGroupRenderer.Render(rewards, UserData.current.permanentUserDataProgress, DataManager.instance.leaderboardConfigurationData.crateItemFallbackGenerator);
        }
    }
}
