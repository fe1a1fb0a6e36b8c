using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.Services.Localization;

/// <summary>
/// Character asset: names, rarity, the season it unlocks in, its role (business modifier or
/// repeater) with the perks of each level, the business it acts on, its costumes and the shards
/// that unlock it. The player's own state (level, equipped costume) lives in Character.
/// </summary>
[CreateAssetMenu(menuName = "Data/Character/Character Data")]
public class CharacterData : ScriptableObject, IProgressData
{
    /// <summary>
    /// A plot point played when the character reaches a level.
    /// </summary>
    [Serializable]
    public class LevelPlotPoint
    {
        public int level;
        [WeakReference]
        public AssetReferencePlotPointSequenceData plotPointSequenceData;
    }

    #region member fields

    [SerializeField]
    private ItemRarity _characterRarity = ItemRarity.Common;

    [Tooltip("Used anywhere a character name appears")]
    [SerializeField]
    private LocalizableString _displayName;

    [Tooltip("Used where space is short")]
    [SerializeField]
    private LocalizableString _shortDisplayName;

    [SerializeField]
    private int _unlockSeason;

    [SerializeField]
    private SpecialCharacter _specialCharacter = SpecialCharacter.None;

    [Header("For backwards compatibility and crediting.")]
    [Header("If left blank it uses this asset's name.")]
    [SerializeField]
    private ImmutableString _cardType;

    [Header("Role")]
    [SerializeField]
    private CharacterRoleType _characterRoleType;
    [SerializeField]
    private CharacterRoleData _characterRoleData;
    [SerializeField]
    private BusinessInfluence _businessInfluence;
    [SerializeField, WeakReference, Tooltip("The business a One influence acts on")]
    private AssetReferenceBusinessData _upgradeBusinessData;

    [Header("Costumes")]
    [SerializeField, WeakReference]
    private AssetReferenceCostumeData _defaultCostume;
    [SerializeField, WeakReference]
    private List<AssetReferenceCostumeData> _costumes = new List<AssetReferenceCostumeData>();

    [Header("Shards")]
    [SerializeField, WeakReference]
    private AssetReferenceShardData _shardData;

    [Header("Plot Points")]
    [SerializeField]
    private List<LevelPlotPoint> _levelPlotPoints = new List<LevelPlotPoint>();

    #endregion

    /// <summary>
    /// Raised after EquipCostume changes the equipped costume.
    /// </summary>
    public event Action onCostumeEquip;

    #region public properties

    public ItemRarity characterRarity => _characterRarity;
    public string displayName => _displayName;

    /// <summary>
    /// Falls back to the full name when no short name is localized.
    /// </summary>
    public string shortDisplayName
    {
        get
        {
            string shortName = _shortDisplayName;
            return string.IsNullOrEmpty(shortName) || shortName == LocalizableString.DEFAULT_VALUE_IF_LOCALIZATION_IS_MISSING ? displayName : shortName;
        }
    }

    public int unlockSeason => _unlockSeason;
    public SpecialCharacter specialCharacter => _specialCharacter;

    public CharacterRoleType characterRoleType => _characterRoleType;
    public CharacterRoleData characterRoleData => _characterRoleData;
    public BusinessInfluence businessInfluence => _businessInfluence;

    /// <summary>
    /// Null when no business is set.
    /// </summary>
    public BusinessData upgradeBusinessData => _upgradeBusinessData.IsAssetPathAssigned ? _upgradeBusinessData.asset : null;

    public bool affectAllBusinesses => _characterRoleType == CharacterRoleType.BusinessModifier && _businessInfluence == BusinessInfluence.All;

    public ShardData shardData => _shardData.IsAssetPathAssigned ? _shardData.asset : null;

    /// <summary>
    /// The player's level of this character; 0 while it is locked.
    /// </summary>
    public int level
    {
        get
        {
            Character character = GetCharacter();
            return character != null ? character.level : 0;
        }
    }

    public CostumeData defaultCostume => _defaultCostume.IsAssetPathAssigned ? _defaultCostume.asset : null;

    /// <summary>
    /// Every costume of the character, the default one first.
    /// </summary>
    public IEnumerable<CostumeData> allCostumeData
    {
        get
        {
            CostumeData defaultCostumeData = defaultCostume;
            if (defaultCostumeData != null)
            {
                yield return defaultCostumeData;
            }
            foreach (AssetReferenceCostumeData costume in _costumes)
            {
                CostumeData costumeData = costume.IsAssetPathAssigned ? costume.asset : null;
                if (costumeData != null && costumeData != defaultCostumeData)
                {
                    yield return costumeData;
                }
            }
        }
    }

    /// <summary>
    /// The costume the player equipped, or the default one.
    /// </summary>
    public CostumeData currentCostumeData
    {
        get
        {
            Character character = GetCharacter();
            if (character != null && !string.IsNullOrEmpty(character.equippedCostumeType))
            {
                CostumeData equipped = allCostumeData.FirstOrDefault(x => x.GetLegacyCardType() == character.equippedCostumeType);
                if (equipped != null)
                {
                    return equipped;
                }
            }
            return defaultCostume;
        }
    }

    public CostumeDisplay currentCostume => currentCostumeData.display;
    public CostumeDisplay defaultCostumeDisplay => defaultCostume.display;

    public GameObject largePrefab => currentCostume.largePrefab;
    public GameObject smallPrefab => currentCostume.smallPrefab;
    public GameObject puppetPrefab => currentCostume.puppetPrefab;
    public GameObject newCharacterPrefab => currentCostume.newCharacterPrefab;
    public GameObject defaultHeadPrefab => defaultCostumeDisplay.headPrefab;
    public Sprite defaultHeadSprite => defaultCostumeDisplay.headSprite;

    #endregion

    #region public methods

    /// <summary>
    /// Loads the costumes, the shards and the upgraded business, then calls back with this asset.
    /// </summary>
    public void Preload(Action<CharacterData> onPreloaded)
    {
        SoltaVex.Core.TaskManager.CreateTask(PreloadCoroutine(onPreloaded)).Start();
    }

    private IEnumerator PreloadCoroutine(Action<CharacterData> onPreloaded)
    {
        if (_defaultCostume.IsAssetPathAssigned)
            yield return _defaultCostume.LoadAsyncCoroutine(null);
        foreach (AssetReferenceCostumeData costume in _costumes)
        {
            if (costume.IsAssetPathAssigned)
                yield return costume.LoadAsyncCoroutine(null);
        }
        if (_shardData.IsAssetPathAssigned)
            yield return _shardData.LoadAsyncCoroutine(null);
        if (_upgradeBusinessData.IsAssetPathAssigned)
            yield return _upgradeBusinessData.LoadAsyncCoroutine(null);

        if (onPreloaded != null)
        {
            onPreloaded(this);
        }
    }

    /// <summary>
    /// Equips a costume of this character for the player. Nothing changes while the character is
    /// locked or the costume is not one of its own.
    /// </summary>
    public void EquipCostume(CostumeData costumeData)
    {
        Character character = GetCharacter();
        if (character == null || !SupportsCostume(costumeData))
        {
            return;
        }

        character.equippedCostumeType = costumeData.GetLegacyCardType();

        if (onCostumeEquip != null)
        {
            onCostumeEquip();
        }
    }

    public bool SupportsCostume(CostumeData costumeData)
    {
        return costumeData != null && allCostumeData.Contains(costumeData);
    }

    public List<CostumeData> GetAllUnlockedNonDefaultCostumeData()
    {
        CostumeData defaultCostumeData = defaultCostume;
        return allCostumeData.Where(x => x != defaultCostumeData && x.IsUnlocked()).ToList();
    }

    /// <summary>
    /// Null when no plot point is set for the level.
    /// </summary>
    public PlotPointSequenceData GetPlotPointSequenceDataForLevel(int characterLevel)
    {
        LevelPlotPoint levelPlotPoint = _levelPlotPoints.FirstOrDefault(x => x.level == characterLevel);
        return levelPlotPoint != null && levelPlotPoint.plotPointSequenceData.IsAssetPathAssigned ? levelPlotPoint.plotPointSequenceData.asset : null;
    }

    /// <summary>
    /// The role's perks of levels 1 to characterLevel summed over 1x: 1.5 and 1.2 give 1.7. A
    /// character without role data gives 1.
    /// </summary>
    public double GetMultiplier(UpgradePerkType perkType, int characterLevel)
    {
        double result = 1;
        if (_characterRoleData == null)
        {
            return result;
        }

        List<IUpgradePerk> perks = _characterRoleData.GetUpgradeBonuses();
        int count = Mathf.Min(characterLevel, perks.Count);
        for (int i = 0; i < count; i++)
        {
            result += perks[i].GetMultiplier(perkType) - 1;
        }
        return result;
    }

    public double GetPayoutMultiplier(int characterLevel)
    {
        return GetMultiplier(UpgradePerkType.Payout, characterLevel);
    }

    public double GetTimerReductionMultiplier(int characterLevel)
    {
        return GetMultiplier(UpgradePerkType.TimerReduction, characterLevel);
    }

    public double GetDiscountMultiplier(int characterLevel)
    {
        return GetMultiplier(UpgradePerkType.Discount, characterLevel);
    }

    public double GetTapPowerMultiplier(int characterLevel)
    {
        return GetMultiplier(UpgradePerkType.TapPower, characterLevel);
    }

    /// <summary>
    /// Whether the perk of exactly this level gives the perk type. Level 1 reads the first entry.
    /// </summary>
    public bool HasUpgradePerkAtLevel(UpgradePerkType perkType, int characterLevel)
    {
        if (_characterRoleData == null)
        {
            return false;
        }

        List<IUpgradePerk> perks = _characterRoleData.GetUpgradeBonuses();
        int index = characterLevel - 1;
        return index >= 0 && index < perks.Count && perks[index].HasUpgradePerk(perkType);
    }

    /// <summary>
    /// Whether any level up to the player's current one gave the perk type.
    /// </summary>
    public bool HasUpgradePerkAtPreviousLevels(UpgradePerkType perkType)
    {
        int currentLevel = level;
        for (int characterLevel = 1; characterLevel <= currentLevel; characterLevel++)
        {
            if (HasUpgradePerkAtLevel(perkType, characterLevel))
            {
                return true;
            }
        }
        return false;
    }

    private Character GetCharacter()
    {
        return UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, this);
    }

    #endregion

    #region IProgressData methods

    public bool CanAwardCard()
    {
        return IsUnlocked();
    }

    public bool CanUnlock()
    {
        // Example: unlockSeason 3 matches once seasonIndex is 2 or more.
        bool matchSeason = unlockSeason - 1 <= UserData.current.seasonIndex;
        return matchSeason && !IsUnlocked();
    }

    public bool IsUnlocked()
    {
        return UserData.current.IsUnlocked(UpgradeableType.Character, this);
    }

    public string GetDisplayName()
    {
        return displayName;
    }

    public Sprite GetDisplayIcon()
    {
        return defaultHeadSprite;
    }

    public string GetLegacyCardType()
    {
        // With _cardType blank the asset name is the identifier, so renaming the asset changes it.
        return string.IsNullOrEmpty(_cardType) ? name : _cardType;
    }

    public UpgradeableType GetAssociatedUpgradeableType()
    {
        return UpgradeableType.Character;
    }

    #endregion
}
