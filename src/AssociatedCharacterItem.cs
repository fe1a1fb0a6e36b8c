/*
 * Shows one character's portrait inside a business card. The portrait is rebuilt from the
 * character's large prefab in Setup, and again each time that character equips a costume.
 * OnScreenEnter replaces the portrait with a question mark while the character is locked.
 * OnDestroy removes the costume subscription that Setup adds.
 */
using UnityEngine;
using UnityEngine.UI;

public class AssociatedCharacterItem : MonoBehaviour
{
    [SerializeField] Image _icon;
    [SerializeField] GameObject _questionMark;

    private CharacterData _characterData;
    private Character _character;

    public void Setup(CharacterData characterData)
    {
        _characterData = characterData;
        _characterData.onCostumeEquip += UpdateCharacterDisplay;
        _character = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, _characterData);
        UpdateCharacterDisplay();
    }

    void UpdateCharacterDisplay()
    {
        CostumeDisplay.AddAndScalePrefabToTransform(_characterData.largePrefab, _icon.transform, true);
    }

    public void OnScreenEnter()
    {
        var isUnlocked = UserData.current.IsUnlocked(UpgradeableType.Character, _characterData);
        _questionMark.SetActive(!isUnlocked);
        _icon.gameObject.SetActive(isUnlocked);
    }

    void OnDestroy()
    {
        _characterData.onCostumeEquip -= UpdateCharacterDisplay;
        _characterData = null;
        _character = null;
    }
}
