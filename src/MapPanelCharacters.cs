using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The characters standing at a map panel's business: one image slot per character associated
/// with the business, shown once the player has that character, plus the trade bubble.
/// </summary>
public class MapPanelCharacters : MonoBehaviour
{
    #region Inspector Data
    [SerializeField]
    private List<Image> _characterImages = new List<Image>();
    [SerializeField]
    private MapTradeCharacter _tradeCharacter;
    #endregion

    private Business _business;
    private readonly HashSet<int> _populatedSlots = new HashSet<int>();

    public void Setup(Business business)
    {
        _business = business;
        UpdateCharacterDisplay();
    }

    public void Cleanup()
    {
        foreach (Image image in _characterImages)
        {
            if (image != null)
            {
                image.gameObject.SetActive(false);
            }
        }

        if (_tradeCharacter != null)
        {
            _tradeCharacter.HideTrade(false);
        }

        _populatedSlots.Clear();
        _business = null;
    }

    /// <summary>
    /// Shows each associated character the player has unlocked in its slot, hides the rest.
    /// </summary>
    public void UpdateCharacterDisplay()
    {
        if (_business == null)
        {
            return;
        }

        var characters = _business.businessData.associatedCharacters;
        for (int i = 0; i < _characterImages.Count; i++)
        {
            Image image = _characterImages[i];
            if (image == null)
            {
                continue;
            }

            CharacterData characterData = i < characters.Count ? characters[i] : null;
            bool unlocked = characterData != null && UserData.current.IsUnlocked(UpgradeableType.Character, characterData, null);

            if (unlocked && !_populatedSlots.Contains(i))
            {
                CostumeDisplay.AddAndScalePrefabToTransform(characterData.smallPrefab, image.transform);
                image.preserveAspect = true;
                _populatedSlots.Add(i);
            }

            image.gameObject.SetActive(unlocked);
        }
    }

    /// <summary>
    /// The images of the characters shown at the business.
    /// </summary>
    public List<GameObject> GetCharacterImages()
    {
        List<GameObject> images = new List<GameObject>();
        foreach (Image image in _characterImages)
        {
            if (image != null && image.gameObject.activeSelf)
            {
                images.Add(image.gameObject);
            }
        }
        return images;
    }

    /// <summary>
    /// The image slot of the n-th character associated with the business, or null.
    /// </summary>
    public Image GetNthCharacterImage(int index)
    {
        return index >= 0 && index < _characterImages.Count ? _characterImages[index] : null;
    }

    /// <summary>
    /// Shows the trade bubble of the business's trading character.
    /// </summary>
    public void ShowTrade()
    {
        if (_tradeCharacter != null)
        {
            _tradeCharacter.ShowTrade();
        }
    }
}
