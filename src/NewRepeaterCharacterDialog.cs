/*
 * Adds a repeater stats panel to the new-character dialog, filled after the base Setup has shown
 * the character.
 */
using System;
using SoltaVex;
using UnityEngine;

public class NewRepeaterCharacterDialog : NewCharacterDialog
{
    [Header("NewRepeaterCharacterDialog Settings")]
    [SerializeField]
    CharacterRepeaterStatsDisplay _characterRepeaterStatsDisplay;

    public override void Setup(Character character, Action onAnimationComplete)
    {
        base.Setup(character, onAnimationComplete);

        _characterRepeaterStatsDisplay.Setup(character);
    }
}
