/*
 * Costume card whose press handling, card timer, affordable badge and new badge all do nothing.
 */
using UnityEngine;

public class NonInteractableCostumeCardDisplay : CostumeCardDisplay
{
    public override void SetAffordableNotificationState(bool state)
    {
    }

    protected override void SetCardTimer()
    {
    }

    public override void SetNewNotificationState(bool state)
    {
    }

    public override void HandleCardPressed()
    {
    
    }
}
