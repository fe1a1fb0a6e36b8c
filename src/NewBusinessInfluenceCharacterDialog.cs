/*
 * Adds a business influence panel to the new-character dialog, filled after the base Setup has
 * stored the character in _character.
 */
using System;
using SoltaVex;
using UnityEngine;

public class NewBusinessInfluenceCharacterDialog : NewCharacterDialog
{
    [Header("NewBusinessInfluenceCharacterDialog Settings")]
    [SerializeField]
    CharacterBusinessInfluenceDisplay _characterBusinessInfluenceDisplay;

    public override void Setup(Character character, Action onAnimationComplete)
    {
        base.Setup(character, onAnimationComplete);

        _characterBusinessInfluenceDisplay.Setup(_character);
    }
}
