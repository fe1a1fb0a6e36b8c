/*
 * Shows a crate's display name and the chest icon that the core configuration maps to the crate's
 * chest art.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CrateTradeItem : MonoBehaviour
{
    #region Serialized Fields
    [SerializeField] private TextMeshProUGUI _title;
    [SerializeField] private Image _crateImage;
    #endregion // Serialized Fields

    #region Public Methods
    public void Setup(CrateData crateData)
    {
        _title.text = crateData.displayName;
        // The sprite is looked up again on every Setup call; nothing is cached between calls.
        _crateImage.sprite = DataManager.instance.coreConfigurationData.GetChestIconForType(crateData.chestArt);
    }
    #endregion // Public Methods
    
}
