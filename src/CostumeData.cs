/*
 * Describes one costume as a ScriptableObject asset holding its rarity, a weakly referenced
 * display prefab, localized name and description, unlock season, legacy card type and a list of
 * bonus asset references. Unlock, equip and default state are not stored on the asset. Each query
 * asks UserData.current instead. preventUnloading is a runtime flag: while it is set,
 * UnloadDisplay leaves the display prefab loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SoltaVex.Services.Localization;
using SoltaVex.Services.AssetManagement;

[CreateAssetMenu(menuName = "Data/Costume/Costume Data")]
public class CostumeData : ScriptableObject, IProgressData, IPageable
{
    #region member fields

    [SerializeField]
    private ItemRarity _rarity;
    
    [SerializeField, WeakReference]
    private AssetReferencePrefab _display;

    [Tooltip("Used anywhere a costume name appears")]
    [SerializeField]
    private LocalizableString _displayName;

    [Tooltip("Used on several screens")]
    [SerializeField]
    private LocalizableString _description;

    [SerializeField]
    private int _unlockSeason;
    
    [Space(20)]
    [Header("For backwards compatibility and crediting.")]
    [Header("If left blank it uses this asset's name.")]
    [SerializeField]
    private ImmutableString _cardType;
    
    [Header("Upgrade Settings")]
    [SerializeField, WeakReference]
    private List<AssetReferenceCostumeBonusData> _bonuses = new List<AssetReferenceCostumeBonusData>();

    #endregion

    #region public properties

    public ItemRarity rarity => _rarity;

    /// <summary>
    /// Returns null when the reference is missing or its asset is not loaded, so callers need the
    /// display loaded first.
    /// </summary>
    public CostumeDisplay display => _display != null && _display.asset != null ? _display.asset.GetComponent<CostumeDisplay>() : null;

    public string displayName {
        get
        {
            // A name still equal to the missing-localization placeholder is treated as unset, and
            // the shared default costume name from the UI localization settings is returned
            // instead.
            if((string)_displayName != LocalizableString.DEFAULT_VALUE_IF_LOCALIZATION_IS_MISSING)
            {
                return (string)_displayName;
            }
            
            return DataManager.instance.uiLocalizationSettings.defaultCostumeDisplayName.GetLocalized();
        }
    }
    public string description => _description;
    public int unlockSeason => _unlockSeason;

    /// <summary>
    /// This is a lazy projection, so each enumeration reads .asset from every reference again.
    /// </summary>
    public IEnumerable<CostumeBonusData> bonuses => _bonuses.Select(x => x.asset);

    public int bonusesCount => _bonuses.Count;

    public bool preventUnloading { get; set; }

    #endregion

    #region public methods

    public bool HasBonuses()
    {
        return _bonuses.Count > 0;
    }

    public bool IsDefault()
    {
        return UserData.current.IsCostumeDefault(this);
    }

    public bool IsEquipped()
    {
        return UserData.current.IsCostumeEquipped(this);
    }

    public void UnloadDisplay()
    {
        // Costumes flagged by a page that is showing them keep their display loaded.
        if(!preventUnloading)
        {
            _display.Unload();
        }
    }
    
    #endregion
    
    #region IProgressData methods

    public bool CanAwardCard()
    {
        // Only unlocked costumes can award a card.
        return IsUnlocked();
    }

    public bool CanUnlock()
    {
        // The unlock season is compared one lower than seasonIndex. With unlockSeason 3, a
        // seasonIndex of 2 or more matches.
        bool matchSeason = unlockSeason - 1 <= UserData.current.seasonIndex;
        // Default costumes and costumes that are already unlocked are never unlockable, whatever
        // the season.
        return matchSeason && !IsUnlocked() && !IsDefault();
    }

    public bool IsUnlocked()
    {
        return UserData.current.IsUnlocked(UpgradeableType.Costume, this);
    }

    public string GetDisplayName()
    {
        return displayName;
    }

    public Sprite GetDisplayIcon()
    {
        // Reads the head sprite from the loaded display prefab.
        return display.headSprite;
    }

    public string GetLegacyCardType()
    {
        // An empty card type falls back to the asset's own name.
        return string.IsNullOrEmpty(_cardType) ? name : _cardType;
    }

    public UpgradeableType GetAssociatedUpgradeableType()
    {
        return UpgradeableType.Costume;
    }

    #endregion
}
