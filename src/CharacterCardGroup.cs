/*
 * Shows one character card won from an opened crate. Setup reads the CharacterData from the crate
 * item's asset, works out the pre-reward card count when a reward count is given, fills the
 * optional quantity label and starts the sparkle animation. _wasSetup makes the display clean up
 * before a repeat Setup and on destroy. HandleAnimationComplete passes the end of the animation
 * back to the CrateDialog given to Setup.
 */
using UnityEngine;

//==============================================================================
/// Screen used for displaying a new card after opening a crate
//==============================================================================
public class CharacterCardGroup : MonoBehaviour, ICrateItemDisplay
{
    [SerializeField] private NonInteractableCharacterCardDisplay _cardDisplay;
    [SerializeField] private Animator _sparkles;
	[SerializeField] protected TMPro.TextMeshProUGUI _cardQuantityText;

    /// <summary>
    /// Becomes true after the first Setup, so Cleanup only runs on a display that has been set up.
    /// </summary>
    private bool _wasSetup = false;
    private CrateDialog _crateDialog;

    //--------------------------------------------------------------------------
    /// generic setup for the script
    //--------------------------------------------------------------------------
    public void Setup(CrateDialog crateDialog, CrateItemDataBase item, int rewardCount = -1, int ownedCardOffset = 0)
    {
        CardCrateItemData characterUnlockItem = item as CardCrateItemData;
        // item must be a CardCrateItemData whose asset is CharacterData.
        CharacterData characterData = characterUnlockItem.asset as CharacterData;

		_crateDialog = crateDialog;
		
		if(_wasSetup)
		{
			_cardDisplay.Cleanup();
		}

		if(rewardCount >= 0)
		{
			// The player's Character is only looked up when counts are needed.
			Character character = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, characterData);
			_cardDisplay.ownedCardOffset = ownedCardOffset;
			// Owned count minus the offset and this reward. For example, 8 owned, offset 0 and
			// reward 3 give 5. This is set before the display's Setup call.
			_cardDisplay.startingCardCount = character.GetNumberOfOwnedCards() - ownedCardOffset - rewardCount;
		}
		else
		{
			// With the default rewardCount of -1, only the offset is reset and startingCardCount
			// keeps its earlier value.
			_cardDisplay.ownedCardOffset = 0;
		}
		
		_cardDisplay.Setup(characterData);

		// The quantity label is optional. When it is present, it shows the formatted rewardCount
		// after an "x".
		if(_cardQuantityText != null)
		{
            string formattedCardCount = FormattingUtilities.GetFormattedNumber(rewardCount);
			_cardQuantityText.text = string.Format("x{0}", formattedCardCount);
		}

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
