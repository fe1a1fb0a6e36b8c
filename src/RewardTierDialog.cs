/*
 * Shows the rewards for a leaderboard tier. Setup generates the tier's reward quantities before
 * handing the rewards to the card renderer. It then sets the title, the rank from the active
 * entry, the background for the tier placement, and a Continue button that closes the dialog.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RewardTierDialog : DialogBase
{
    [SerializeField] TextMeshProUGUI _titleText = default;
    [SerializeField] TextMeshProUGUI _rankText = default;
    [SerializeField] Button _continueButton = default;
    [SerializeField] TextMeshProUGUI _continueButtonText = default;
    [SerializeField] private CardGroupRenderer _cardGroupRenderer = default;
    [SerializeField] private Image _backgroundImage = default;
    
    /// <summary>
    /// Passes through to the renderer, so it reflects whatever the last Render call showed.
    /// </summary>
    public List<CrateItemDataBase> shownRewards { get { return _cardGroupRenderer.shownRewards; } }

    public void Setup(RewardTier rewardTier, LeaderboardResults results)
    {
        // Quantities are generated before GetRewards, so the rendered cards show the freshly
        // generated amounts.
        rewardTier.rewardTier.GenerateRewardQuantities();
        _cardGroupRenderer.Render(rewardTier.rewardTier.GetRewards(), UserData.current.permanentUserDataProgress,
            DataManager.instance.leaderboardConfigurationData.crateItemFallbackGenerator);

        _titleText.text= DataManager.instance.uiLocalizationSettings.leaderboardRewards;
        _continueButtonText.text = (string) DataManager.instance.uiLocalizationSettings.collect;
        _rankText.text=string.Format(DataManager.instance.uiLocalizationSettings.leaderboardSingleRank,results.activeEntry.rank);
        // Each Setup call adds another Close listener to the button.
        _continueButton.onClick.AddListener(Close);
        var sprite= DataManager.instance.leaderboardConfigurationData.rewardTierdPanels.GetAssetBasedOnTier(rewardTier.tierPlacement);
        _backgroundImage.sprite = sprite;
    }
    
    private void Destroy()
    {
        _continueButton.onClick.RemoveListener(Close);
    }
    
}
