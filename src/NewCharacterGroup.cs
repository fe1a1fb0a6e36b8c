/*
 * Shows a newly unlocked character from an opened crate, with no card counts or quantity label.
 * Setup looks up the player's Character for the crate item, passes its character data to the card
 * display and starts the sparkle animation. _wasSetup makes the display clean up before a repeat
 * Setup and on destroy. HandleAnimationComplete passes the end of the animation back to the
 * CrateDialog given to Setup.
 */
using UnityEngine;

//==============================================================================
/// Screen used for displaying a new card after opening a crate
//==============================================================================
public class NewCharacterGroup : MonoBehaviour, ICrateItemDisplay
{
    [SerializeField] private NonInteractableCharacterCardDisplay _cardDisplay;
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
        // item must be a CharacterCrateItemData.
        CharacterCrateItemData characterUnlockItem = item as CharacterCrateItemData;
        var character = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, characterUnlockItem.characterData);
		
		_crateDialog = crateDialog;

		if(_wasSetup)
		{
			_cardDisplay.Cleanup();
		}
		
		// The display gets the data held by the player's Character, not the item's characterData
		// directly.
		_cardDisplay.Setup(character.characterData);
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
