/*
 * Character card that ignores presses and never shows the affordable state.
 */
using UnityEngine;

public class NonInteractableCharacterCardDisplay : CharacterCardDisplay
{
    public override void SetAffordableNotificationState(bool state)
    {
    }

    public override void HandleCardPressed()
    {
    
    }
}
