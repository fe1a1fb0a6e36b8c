using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.Services.Localization;

/// <summary>
/// Business asset: names, art, the characters that work there, its base economy values and the
/// perks each renovation (upgrade) level gives. Payout, timer and level cost come from the core
/// configuration's equations, fed with this business's base values.
/// </summary>
[CreateAssetMenu(menuName = "Data/Business/Business Data")]
public class BusinessData : ScriptableObject, IProgressData
{
    /// <summary>
    /// A customer level at which the business reaches a milestone. The modifier multiplies the
    /// business's payout from that level on.
    /// </summary>
    [Serializable]
    public class Breakpoint
    {
        [SerializeField]
        private int _level;
        [SerializeField]
        private double _modifier = 1;

        public int level { get { return _level; } }
        public double modifier { get { return _modifier; } }
    }

    #region member fields

    [SerializeField]
    private ItemRarity _businessRarity = ItemRarity.Common;

    [Tooltip("Used anywhere a business name appears")]
    [SerializeField]
    private LocalizableString _displayName;

    [SerializeField]
    private LocalizableString _businessOffSeasonUpgradeDialog;

    [Header("For backwards compatibility and crediting.")]
    [Header("If left blank it uses this asset's name.")]
    [SerializeField]
    private ImmutableString _cardType;

    [Header("Economy")]
    [SerializeField, Tooltip("Picks the economy binding and the cached level prices")]
    private int _economyID;
    [SerializeField]
    private double _buyingCost;
    [SerializeField]
    private double _basePayout;
    [SerializeField]
    private double _baseTimerDuration;
    [SerializeField]
    private double _baseUpgradeCost;
    [SerializeField]
    private double _rampingCoefficient;

    [Header("Upgrade Settings")]
    [SerializeField, Tooltip("One entry per upgrade level, starting at level 1")]
    private List<UpgradePerk> _upgradePerks = new List<UpgradePerk>();

    [Header("Characters")]
    [SerializeField, WeakReference]
    private List<AssetReferenceCharacterData> _associatedCharacters = new List<AssetReferenceCharacterData>();

    [Header("Art")]
    [SerializeField, WeakReference]
    private AssetReferenceSprite _iconSprite;
    [SerializeField, WeakReference]
    private AssetReferenceSprite _smallIconSprite;
    [SerializeField, WeakReference]
    private AssetReferencePrefab _businessPrefab;
    [SerializeField, WeakReference, Tooltip("One per upgrade level; leave empty to use the animated prefab")]
    private List<AssetReferencePrefab> _flatBusinessPrefabs = new List<AssetReferencePrefab>();
    [SerializeField]
    private float _renovationScale = 1f;
    [SerializeField, Tooltip("One per upgrade level; the last one is used past the end")]
    private List<Vector2> _renovationOffsets = new List<Vector2>();

    [Header("Plot Points")]
    [SerializeField, WeakReference]
    private AssetReferencePlotPointSequenceData _unlockBusinessPlotPoint;

    [NonSerialized]
    private List<CharacterData> _associatedCharactersCache;

    #endregion

    #region public properties

    public ItemRarity businessRarity => _businessRarity;
    public string displayName => _displayName;
    public LocalizableString businessOffSeasonUpgradeDialog => _businessOffSeasonUpgradeDialog;

    public int economyID => _economyID;
    public double buyingCost => _buyingCost;
    public double basePayout => _basePayout;
    public double baseTimerDuration => _baseTimerDuration;
    public double baseUpgradeCost => _baseUpgradeCost;
    public double rampingCoefficient => _rampingCoefficient;

    public List<UpgradePerk> upgradePerks => _upgradePerks;

    /// <summary>
    /// Built once from the references and then kept.
    /// </summary>
    public List<CharacterData> associatedCharacters
    {
        get
        {
            if (_associatedCharactersCache == null)
            {
                _associatedCharactersCache = _associatedCharacters.Where(x => x.IsAssetPathAssigned).Select(x => x.asset).Where(x => x != null).ToList();
            }
            return _associatedCharactersCache;
        }
    }

    public Sprite iconSprite => _iconSprite.IsAssetPathAssigned ? _iconSprite.asset : null;
    public Sprite smallIconSprite => _smallIconSprite.IsAssetPathAssigned ? _smallIconSprite.asset : null;
    public GameObject businessPrefab => _businessPrefab.IsAssetPathAssigned ? _businessPrefab.asset : null;
    public bool hasFlatBusinessPrefabs => _flatBusinessPrefabs.Count > 0;
    public float renovationScale => _renovationScale;

    /// <summary>
    /// Null when no plot point is set.
    /// </summary>
    public PlotPointSequenceData unlockBusinessPlotPoint => _unlockBusinessPlotPoint.IsAssetPathAssigned ? _unlockBusinessPlotPoint.asset : null;

    #endregion

    #region public methods

    /// <summary>
    /// Loads this business's art and plot point, then calls back with this asset.
    /// </summary>
    public void Preload(Action<BusinessData> onPreloaded)
    {
        SoltaVex.Core.TaskManager.CreateTask(PreloadCoroutine(onPreloaded)).Start();
    }

    private IEnumerator PreloadCoroutine(Action<BusinessData> onPreloaded)
    {
        if (_iconSprite.IsAssetPathAssigned)
            yield return _iconSprite.LoadAsyncCoroutine(null);
        if (_smallIconSprite.IsAssetPathAssigned)
            yield return _smallIconSprite.LoadAsyncCoroutine(null);
        if (_unlockBusinessPlotPoint.IsAssetPathAssigned)
            yield return _unlockBusinessPlotPoint.LoadAsyncCoroutine(null);

        if (onPreloaded != null)
        {
            onPreloaded(this);
        }
    }

    /// <summary>
    /// Upgrade levels past the list use the last prefab.
    /// </summary>
    public GameObject GetFlatBusinessPrefab(int upgradeLevel)
    {
        if (_flatBusinessPrefabs.Count == 0)
        {
            return businessPrefab;
        }
        return _flatBusinessPrefabs[Mathf.Clamp(upgradeLevel, 0, _flatBusinessPrefabs.Count - 1)].asset;
    }

    public Vector2 GetRenovationOffset(int upgradeLevel)
    {
        if (_renovationOffsets.Count == 0)
        {
            return Vector2.zero;
        }
        return _renovationOffsets[Mathf.Clamp(upgradeLevel, 0, _renovationOffsets.Count - 1)];
    }

    public EconomyEquation GetTimerEquation()
    {
        return DataManager.instance.coreConfigurationData.businessTimer;
    }

    /// <summary>
    /// Cash one production cycle pays at the given customer level, with the bonus multiplier of
    /// characters, costumes, renovations and breakpoints.
    /// </summary>
    public double GetPayout(int level, double payoutMultiplier)
    {
        var context = new Dictionary<string, double>
        {
            { "basePayout", _basePayout },
            { "level", level },
            { "bonus", payoutMultiplier },
        };
        return DataManager.instance.coreConfigurationData.businessPayout.Evaluate(context);
    }

    /// <summary>
    /// Seconds one production cycle takes; the reduction multiplier divides it.
    /// </summary>
    public double GetTimerDuration(int level, double timerReductionMultiplier)
    {
        var context = new Dictionary<string, double>
        {
            { "baseTimerDuration", _baseTimerDuration },
            { "timerReduction", timerReductionMultiplier },
            { "level", level },
        };
        return GetTimerEquation().Evaluate(context);
    }

    /// <summary>
    /// Cash price of the customer that takes the business to the given level.
    /// </summary>
    public double GetLevelCost(int level)
    {
        var context = new Dictionary<string, double>
        {
            { "baseUpgradeCost", _baseUpgradeCost },
            { "level", level },
            { "rampingCoefficient", _rampingCoefficient },
        };
        return DataManager.instance.coreConfigurationData.businessUpgradeCost.Evaluate(context);
    }

    /// <summary>
    /// Perks of the renovation levels 1 to upgradeLevel, summed over 1x: 1.5 and 1.2 give 1.7.
    /// Level 0 or below gives 1.
    /// </summary>
    public double GetUpgradeMultiplier(UpgradePerkType perkType, int upgradeLevel)
    {
        double result = 1;
        int count = Mathf.Min(upgradeLevel, _upgradePerks.Count);
        for (int i = 0; i < count; i++)
        {
            result += _upgradePerks[i].GetMultiplier(perkType) - 1;
        }
        return result;
    }

    public bool HasUpgradePerkAtLevel(UpgradePerkType perkType, int upgradeLevel)
    {
        int index = upgradeLevel - 1;
        return index >= 0 && index < _upgradePerks.Count && _upgradePerks[index].HasUpgradePerk(perkType);
    }

    #endregion

    #region IProgressData methods

    /// <summary>
    /// Cards only go to businesses the player has bought.
    /// </summary>
    public bool CanAwardCard()
    {
        return IsUnlocked();
    }

    public bool CanUnlock()
    {
        return !IsUnlocked();
    }

    public bool IsUnlocked()
    {
        Business business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, this);
        return business != null && business.purchased;
    }

    public string GetDisplayName()
    {
        return displayName;
    }

    public Sprite GetDisplayIcon()
    {
        return iconSprite;
    }

    public string GetLegacyCardType()
    {
        // With _cardType blank the asset name is the identifier, so renaming the asset changes it.
        return string.IsNullOrEmpty(_cardType) ? name : _cardType;
    }

    public UpgradeableType GetAssociatedUpgradeableType()
    {
        return UpgradeableType.Business;
    }

    #endregion
}
