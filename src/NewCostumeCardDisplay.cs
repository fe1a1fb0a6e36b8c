/*
 * Costume card for a newly gained costume, with its card count container hidden after base setup.
 */
using UnityEngine;

public class NewCostumeCardDisplay : CostumeCardDisplay
{
	#region Inspector Data
    [Header("New Costume Card Display Settings")]
    [SerializeField]
    private GameObject _cardCountContainer;
    #endregion

    public override void Setup(IProgressData progressData)
    {
        base.Setup(progressData);
        _cardCountContainer.SetActive(false);
    }
}
