/*
 * Renders one leaderboard reward tier: its reward cards, a background chosen by tier placement,
 * and an uppercase rank label for a single rank or a range. The tier that contains the active
 * player's rank uses the alternate config for margins, rank font and material, and turns on its
 * shine and animator. Every other tier uses the default config and has both turned off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using SoltaVex;

[System.Serializable]
public class RewardTierDisplayConfig
{
	/// <summary>
	/// Read-only properties expose the inspector-set values, so code that uses a config cannot
	/// change them.
	/// </summary>
	public float sideMargin { get { return _sideMargin; } }
	public float cardsSideMargin { get { return _cardsSideMargin; } }
	public TMP_FontAsset rankFont { get { return _rankFont; } }
	public Material rankFontMaterial { get { return _rankFontMaterial; } }

	[SerializeField] private float _sideMargin;
	[SerializeField] private float _cardsSideMargin;
	[SerializeField] private TMP_FontAsset _rankFont;
	[SerializeField] private Material _rankFontMaterial;
}
	
public class RewardTierDisplay : MonoBehaviour
{
	[SerializeField] private RectTransform _targetRect;
	[SerializeField] private RectTransform _cardButtonContainerTarget;
	[SerializeField] private CardGroupRenderer _cardGroupRenderer;
	[SerializeField] private Image _backgroundImage;
	[SerializeField] private TextMeshProUGUI _rankText;
	[SerializeField] private Animator _targetAnimator;
	[SerializeField] private GameObject _shine;

	[SerializeField] private RewardTierDisplayConfig _defaultConfig;
	[SerializeField] private RewardTierDisplayConfig _altConfig;

	public void Render(LeaderboardEntryRenderData activePlayerEntryRenderData, ActiveRewardTier activeRewardTier)
	{
		// setting up reward tiers display:
		IEnumerable<CrateItemDataBase> displayRewards = activeRewardTier.rewardTier.rewardTier.GetRewards();
		_cardGroupRenderer.Render(displayRewards, UserData.current.permanentUserDataProgress, DataManager.instance.leaderboardConfigurationData.crateItemFallbackGenerator);
		
		int positionIndex = activeRewardTier.rewardTier.tierPlacement;

		Sprite spriteBackground = DataManager.instance.leaderboardConfigurationData.rewardTierdPanels.GetAssetBasedOnTier(positionIndex);
		_backgroundImage.sprite = spriteBackground;
		
		// A single-rank group puts only the top placement into its format. Otherwise top and
		// bottom fill the range format.
		if(activeRewardTier.IsSingleRankGroup())
		{
			_rankText.text = string.Format(DataManager.instance.uiLocalizationSettings.leaderboardSingleRank, 
			                               	activeRewardTier.groupPlacement.top).ToUpper();
		}
		else
		{
			_rankText.text = string.Format(DataManager.instance.uiLocalizationSettings.leaderboardRank, 
			                              		activeRewardTier.groupPlacement.top, 
			                              		activeRewardTier.groupPlacement.bottom).ToUpper();
		}

		// setting up the players reward
		
		// determining what display config to use conditionally
		bool isPlayersRewardTier = activeRewardTier.DoesContainsPlacement(activePlayerEntryRenderData.rank);
		// Membership is tested with the player's rank, so whichever tier contains it gets the
		// highlighted config.
		RewardTierDisplayConfig displayConfig = isPlayersRewardTier ? _altConfig : _defaultConfig;

		// Stretching the anchors over the whole parent turns the offsets into insets. A sideMargin
		// of 20 leaves 20 units on both the left and the right, while the vertical offsets stay as
		// they were.
		_targetRect.anchorMin = new Vector2(0.0f, 0.0f);
		_targetRect.anchorMax = new Vector2(1.0f, 1.0f);

		Vector2 minOffset = new Vector2(displayConfig.sideMargin, _targetRect.offsetMin.y);
		_targetRect.offsetMin = minOffset;

		Vector2 maxOffset = new Vector2((displayConfig.sideMargin * -1.0f), _targetRect.offsetMax.y);
		_targetRect.offsetMax = maxOffset;

		// setting the minOffset and maxOffset of the card buttonContainer
		minOffset = new Vector2(displayConfig.cardsSideMargin, _cardButtonContainerTarget.offsetMin.y);
		// The card container is inset the same way with cardsSideMargin, but its anchors are left
		// unchanged.
		_cardButtonContainerTarget.offsetMin = minOffset;

		maxOffset = new Vector2((displayConfig.cardsSideMargin * -1.0f), _cardButtonContainerTarget.offsetMax.y);
		_cardButtonContainerTarget.offsetMax = maxOffset;

		// The shine and the animator run only for the player's tier and are switched off for all
		// others.
		_shine.SetActive(isPlayersRewardTier);
		_targetAnimator.enabled = isPlayersRewardTier;

		_rankText.font = displayConfig.rankFont;
		_rankText.fontMaterial = displayConfig.rankFontMaterial;
	}
}
