/*
 * Shows a newly unlocked costume from an opened crate, with no card counts or quantity label.
 * Setup passes the crate item's costume data to the card display and starts the sparkle animation.
 * _wasSetup makes the display clean up before a repeat Setup and on destroy.
 * HandleAnimationComplete passes the end of the animation back to the CrateDialog given to Setup.
 */
using UnityEngine;

//==============================================================================
/// Screen used for displaying a new card after opening a crate
//==============================================================================
public class NewCostumeGroup : MonoBehaviour, ICrateItemDisplay
{
    [SerializeField] private NonInteractableCostumeCardDisplay _cardDisplay;
    [SerializeField] private Animator _sparkles;

    /// <summary>
    /// Becomes true after the first Setup, so Cleanup only runs on a display that has been set up.
    /// </summary>
    private bool _wasSetup = false;
    private CrateDialog _crateDialog;

    //--------------------------------------------------------------------------
    /// generic setup for the script
    //--------------------------------------------------------------------------
    public void Setup(CrateDialog crateDialog, CrateItemDataBase item)
    {
        // item must be a CostumeCrateItemData.
        CostumeCrateItemData costumeUnlockItem = item as CostumeCrateItemData;
        var costume = UserData.current.GetUpgradeableFromData<Costume>(UpgradeableType.Costume, costumeUnlockItem.costumeData);
		
		_crateDialog = crateDialog;

		if(_wasSetup)
		{
			_cardDisplay.Cleanup();
		}
		
		// The display is set up straight from the item's costumeData.
		_cardDisplay.Setup(costumeUnlockItem.costumeData);
		_sparkles.SetTrigger("Sparkle");
     
        _wasSetup = true;
    }
    
    //--------------------------------------------------------------------------
    /// called when the script is destroyed
    //--------------------------------------------------------------------------
    void OnDestroy()
    {
		if(_wasSetup)
		{
			_cardDisplay.Cleanup();
		}
    }

    //--------------------------------------------------------------------------
    /// called at the end of the animation, currently used for triggering sfx
    //--------------------------------------------------------------------------
    public virtual void HandleAnimationComplete()
    {
        if (null != _crateDialog)
        {
            // Does nothing until Setup has stored a dialog.
            _crateDialog.HandleAnimationComplete();
        }
    }
}
