/*
 * Minimal character card for a character unlocking soon. Setup only stores the character data, and
 * every other ICardDisplay member does nothing.
 */
using UnityEngine;

public class UnlockedSoonCharacterCardDisplay : MonoBehaviour, ICardDisplay
{
    private CharacterData _characterData;
    
    #region ICardDisplay
    public void Cleanup()
    {
    }

    public void OnScreenEnter()
    {
    }

    public void Refresh()
    {
    }

    public void SetAffordableNotificationState(bool state)
    {
    }

    public void SetNewNotificationState(bool state)
    {
    }

    public void Setup(IProgressData progressData)
    {
        // Stored but not read anywhere in this class.
        _characterData = progressData as CharacterData;
    }
    #endregion
    
    #region ICardDisplay
    /// <summary>
    /// Return the component's own GameObject and Transform to ICardDisplay users.
    /// </summary>
    GameObject ICardDisplay.gameObject
    {
        get { return this.gameObject; }
    }

    Transform ICardDisplay.transform
    {
        get { return this.transform; }
    }
    #endregion
}
