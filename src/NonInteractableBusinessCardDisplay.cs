/*
 * Business card whose press does nothing; all other behaviour is inherited.
 */
using UnityEngine;

public class NonInteractableBusinessCardDisplay : BusinessCardDisplay
{
    public override void HandleCardPressed()
    {
    }
}
