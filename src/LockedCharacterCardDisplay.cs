/*
 * Card for a character that is still locked. It shows a localized season label and the season in
 * which the character unlocks; every other ICardDisplay member is empty.
 */
using UnityEngine;
using TMPro;

public class LockedCharacterCardDisplay : MonoBehaviour, ICardDisplay, IDuplicatable
{
    [SerializeField]
    private TextMeshProUGUI _seasonText;
    
    [SerializeField]
    private TextMeshProUGUI _unlockSeasonText;

    private CharacterData _characterData;

    public void Setup(IProgressData progressData)
    {
        _characterData = progressData as CharacterData;
        _seasonText.text = DataManager.instance.uiLocalizationSettings.season.GetLocalized();
        // The stored season is shown one higher, so unlockSeason 0 displays "1".
        _unlockSeasonText.text = (_characterData.unlockSeason + 1).ToString();
    }

    public void Cleanup()
    {
    
    }

    public void Refresh()
    {
    
    }

    public void OnScreenEnter()
    {

    }

    public bool IsReadyToDuplicate()
    {
        return true;
    }

    public GameObject CreateVisualDuplicate()
    {
        // The copy keeps all the visuals, but its ICardDisplay component is destroyed, leaving an
        // inert duplicate. Unity's Destroy takes effect at the end of the frame.
        GameObject visualDuplicate = GameObject.Instantiate(this.gameObject) as GameObject;
        ICardDisplay newDisplay = visualDuplicate.GetComponent<ICardDisplay>();
        GameObject.Destroy(newDisplay as Component);
        
        return visualDuplicate;
    }
    
    public void SetAffordableNotificationState(bool state)
    {
    }

    public void SetNewNotificationState(bool state)
    {
    }
    
    #region ICardDisplay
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
