/*
 * Character card showing that character's unlocked non-default costumes. Setup draws the current
 * costume in grayscale and shows the costume count, and Refresh lights a badge when any of those
 * costumes is new. The costume list is fetched lazily from the character data and cached until
 * Cleanup clears it, so code reads it through _unlockedCostumes rather than the backing field. A
 * press plays a menu sound and passes the card's Character to a single listener.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Serialization;
using TMPro;

public class UnlockedCostumeCardDisplay : MonoBehaviour, ICardDisplay
{
    #region Inspector Data
    [Header("UnlockedCostumeCardDisplay Settings")]
    [SerializeField]
    protected Transform _characterContainer;
    
    [SerializeField]
    protected GameObject _costumeCountContainer;
    
    [SerializeField]
    protected TextMeshProUGUI _costumeCountText;

    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the old field name.
    /// </summary>
    [SerializeField,FormerlySerializedAs("_newBadge")]
    protected Image _newCostumeBadge;

    [SerializeField]
    private TextMeshProUGUI _nameText;
    #endregion

    protected CharacterData _characterData;
    protected Character _character;

    protected System.Action<Character> _onCardPressed;

    /// <summary>
    /// Backing store for _unlockedCostumes; null means the list has not been fetched yet.
    /// </summary>
    protected List<CostumeData> _cachedUnlockedCostumes;

    protected List<CostumeData> _unlockedCostumes
    {
        get
        {
            if(_cachedUnlockedCostumes == null)
            {
                // With no character data, an empty list is cached. It stays cached until Cleanup,
                // even if data arrives later.
                if(_characterData != null)
                {
                    _cachedUnlockedCostumes = _characterData.GetAllUnlockedNonDefaultCostumeData();
                }
                else
                {
                    _cachedUnlockedCostumes = new List<CostumeData>();
                }
            }

            return _cachedUnlockedCostumes;
        }
    }

    public Character character
    {
        get { return _character; }
    }

    public CharacterData characterData
    {
        get { return _characterData; }
    }

    #region ICardDisplay
    public virtual void Cleanup()
    {
        // Dropping the cache makes the next read fetch the list again.
        _cachedUnlockedCostumes = null;
    }

    public void OnScreenEnter()
    {
        Refresh();
    }

    public virtual void Refresh()
    {
        UpdateNewNotificationState();
    }

    public virtual void SetAffordableNotificationState(bool state)
    {
    }

    public virtual void UpdateNewNotificationState()
    {
        bool costumeIsNew = IsAtLeastOneCostumeNew(_unlockedCostumes);
        SetNewCostumeNotificationState(costumeIsNew);
    }

    private bool IsAtLeastOneCostumeNew(List<CostumeData> costumes)
    {
        bool costumeIsNew = false;

        // Every costume is checked, with no early exit. Costumes for which the player has no
        // upgradeable are skipped.
        foreach (CostumeData costume in costumes)
        {
            IUpgradeable costumeUpgradeable = UserData.current.GetUpgradeableFromData(costume);

            if (costumeUpgradeable != null)
            {
                costumeIsNew |= BadgeNotificationService.instance.IsNewCostume(costumeUpgradeable as Costume);
            }
        }

        return costumeIsNew;
    }

    public virtual void SetNewNotificationState(bool state)
    {
        SetNewCostumeNotificationState(state);
    }

    protected void SetNewCostumeNotificationState(bool state)
    {
        _newCostumeBadge.enabled = state;
    }

    public virtual void Setup(IProgressData progressData)
    {
        // Assigned before UpdateCostumeCount, whose list getter would otherwise cache an empty
        // list.
        _characterData = progressData as CharacterData;
        // A new Character is built from the data here rather than looked up in user data.
        _character = new Character(_characterData);

        _nameText.text = _characterData.GetDisplayName().ToUpper();

        UpdateCostumeCount();

        CostumeDisplay.AddAndScalePrefabToTransform(_characterData.currentCostume.cardPrefab, _characterContainer);
        // Grayscale is applied to everything under the container after the prefab is added, so the
        // new costume is included.
        GrayScaleUI.AddToChildren(_characterContainer);
    }

    protected void UpdateCostumeCount()
    {
        _costumeCountText.text = _unlockedCostumes.Count.ToString();
        // The container is hidden when the count is 0.
        _costumeCountContainer.SetActive(_unlockedCostumes.Count > 0);
    }

    public void SetCardPressedListener(System.Action<Character> onCardPressed)
    {
        _onCardPressed = onCardPressed;
    }

    public void HandleCardPressed()
    {
        // The sound plays even when no listener is set.
        SoltaVex.Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1f);

        if (_onCardPressed != null)
        {
            _onCardPressed(_character);
        }
    }
    #endregion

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
