/*
 * Shows a character's repeater stats: the timer display is set from the character data, and the
 * reward icon and amount come from RepeaterUtilities for the character's current level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SoltaVex;

public class CharacterRepeaterStatsDisplay : MonoBehaviour
{
    [SerializeField] private Image _rewardIcon = null;
    [SerializeField] private TextMeshProUGUI _rewardAmountField = null;
    [SerializeField] private RepeaterTimerDisplay _timerDisplay = null;
    
    [NonSerialized] private Character _character;

    public void Setup(Character character)
    {
        _character = character;

        _timerDisplay.Setup(_character.characterData);
        
        CrateItemDataBase reward = RepeaterUtilities.GetRepeaterReward(_character.characterData, _character.level);
        _rewardIcon.sprite = RepeaterUtilities.GetRepeaterRewardIcon(_character.characterData, _character.level);
        double rewardAmount = reward.GetRewardItemQuantity();
        // The double quantity is printed without formatting, so 5 shows as "x5".
        _rewardAmountField.text = $"x{rewardAmount}";
    }
}
