/*
 * Wraps a weakly referenced progress asset as a crate reward that grants cards for it, loading the
 * asset the first time the asset property is read and caching it. The lookup methods find that
 * same object in the DataManager's character, costume or business lists by reference identity, and
 * GetProgressData and GetRarity combine those lookups in fixed orders. Rewarding adds cards to the
 * current user's collection, and the reward effect spawns a card breakpoint on the map screen. The
 * remaining public methods forward to the cached asset, so they need the reference to resolve to
 * an IProgressData.
 */
using SoltaVex.Services.AssetManagement;
using UnityEngine;
using System.Linq;

[CreateAssetMenu(menuName = "Data/Crate Item/Card Crate Item Data")]
public class CardCrateItemData : CrateItemDataBase, ICardCrateItem, IProgressData
{
    [SerializeField]
    [WeakReference]
    private AssetReferenceScriptableObject _dataAssetReference;

    /// <summary>
    /// Not serialized, so it is null after load and is filled on the first read of asset; if a
    /// lookup yields null, every later read tries the lookup again.
    /// </summary>
    [System.NonSerialized]
    private IProgressData _assetCache = null;

    public AssetReferenceScriptableObject dataAssetReference
    {
        get
        {
            return _dataAssetReference;
        }
    }

    public IProgressData asset
    {
        get
        {
            if (_assetCache == null)
            {
                _assetCache = _dataAssetReference.asset as IProgressData;
            }
            return _assetCache;
        }
        // Assigning replaces the cached object, so later calls use it instead of the referenced
        // asset; assigning null makes the next read load the reference again.
        set
        {
            _assetCache = value;
        }
    }

    /// <summary>
    /// All three lookups run first, then character wins over costume and costume wins over
    /// business; the result is null when none of the searched lists holds the asset.
    /// </summary>
    public override IProgressData GetProgressData()
    {
        IProgressData progressData = null;

        CharacterData characterData = GetCharacterData();
        CostumeData costumeData = GetCostumeData();
        BusinessData businessData = GetBusinessData();

        if (characterData != null)
        {
            progressData = characterData;
        }
        else if (costumeData != null)
        {
            progressData = costumeData;
        }
        else if (businessData != null)
        {
            progressData = businessData;
        }

        return progressData;
    }

    public CharacterData GetCharacterData()
    {
        return GetCharacterData(DataManager.instance.allCharacterDatas);
    }

    /// <summary>
    /// Unknown modes fall through default to None, which searches the list of all characters.
    /// </summary>
    public CharacterData GetCharacterData(UserData.Content contentMode)
    {
        switch (contentMode)
        {
        default:
        case UserData.Content.None:
            return GetCharacterData(DataManager.instance.allCharacterDatas);

        case UserData.Content.Permanent:
            return GetCharacterData(DataManager.instance.allPermanentCharactersData);

        case UserData.Content.TimeLimitedEvent:
            return GetCharacterData(DataManager.instance.allEventCharactersData);
        }
    }

    /// <summary>
    /// Matches by reference identity with asset, not by value equality; returns null when nothing
    /// matches.
    /// </summary>
    private CharacterData GetCharacterData(System.Collections.Generic.IEnumerable<CharacterData> enumerable)
    {
        return enumerable.FirstOrDefault(x => System.Object.ReferenceEquals(x, asset));
    }

    public CostumeData GetCostumeData()
    {
        return GetCostumeData(DataManager.instance.allCostumeDatas);
    }

    /// <summary>
    /// Every content mode reads the permanent costume list.
    /// </summary>
    public CostumeData GetCostumeData(UserData.Content contentMode)
    {
        switch (contentMode)
        {
        default:
        case UserData.Content.None:
        case UserData.Content.Permanent:
            return GetCostumeData(DataManager.instance.allPermanentCostumesData);
        }
    }

    private CostumeData GetCostumeData(System.Collections.Generic.IEnumerable<CostumeData> enumerable)
    {
        // A null list yields null instead of reaching FirstOrDefault, which throws on a null
        // source.
        if (enumerable != null)
        {
            return enumerable.FirstOrDefault(x => System.Object.ReferenceEquals(x, asset));
        }

        return null;
    }

    public BusinessData GetBusinessData()
    {
        return GetBusinessData(DataManager.instance.allBusinessDatas);
    }

    /// <summary>
    /// None and unknown modes read the event business list, the same list as TimeLimitedEvent; only
    /// Permanent reads the permanent list.
    /// </summary>
    public BusinessData GetBusinessData(UserData.Content contentMode)
    {
        switch (contentMode)
        {
        default:
        case UserData.Content.None:
            return GetBusinessData(DataManager.instance.allEventBusinessesData);

        case UserData.Content.Permanent:
            return GetBusinessData(DataManager.instance.allPermanentBusinessesData);

        case UserData.Content.TimeLimitedEvent:
            return GetBusinessData(DataManager.instance.allEventBusinessesData);
        }
    }

    private BusinessData GetBusinessData(System.Collections.Generic.IEnumerable<BusinessData> enumerable)
    {
        return enumerable.FirstOrDefault(x => System.Object.ReferenceEquals(x, asset));
    }

    /// <summary>
    /// Searches business, then character, then costume, returning the rarity field of the first
    /// match, or ItemRarity.None when no list contains the asset; this order differs from
    /// GetProgressData.
    /// </summary>
    public override ItemRarity GetRarity()
    {
        IProgressData progressData = default(IProgressData);

        {
            progressData = DataManager.instance.allBusinessDatas.FirstOrDefault(x => System.Object.ReferenceEquals(x, asset));

            if (progressData != null)
            {
                return ((BusinessData)progressData).businessRarity;
            }
        }

        {
            progressData = DataManager.instance.allCharacterDatas.FirstOrDefault(x => System.Object.ReferenceEquals(x, asset));

            if (progressData != null)
            {
                return ((CharacterData)progressData).characterRarity;
            }
        }

        {
            progressData = DataManager.instance.allCostumeDatas.FirstOrDefault(x => System.Object.ReferenceEquals(x, asset));

            if (progressData != null)
            {
                return ((CostumeData)progressData).rarity;
            }
        }

        return ItemRarity.None;
    }

    /// <summary>
    /// Compares the underlying enum values, so a larger ItemRarity counts as better.
    /// </summary>
    public override bool IsRarityEqualOrBetter(ItemRarity rarity)
    {
        return this.GetRarity() >= rarity;
    }

    public override CrateContentType GetCrateContentType()
    {
        return CrateContentType.Card;
    }

    public override void RewardPlayer(double quantity, string source, string subSource, string itemType = "", string itemName = "", int itemAmount = 0, UserData.Content contentMode = UserData.Content.None)
    {
        // The quantity is truncated to int, so 2.9 grants 2 cards. For sources other than "Event
        // Reward", the three text slots after source take the display name, subSource and
        // itemName; event rewards pass subSource, itemType and the display name there instead.
        if (source != "Event Reward")
        {
            UserData.current.cards.AddCards(asset, (int)quantity, true, source, asset.GetDisplayName(), subSource, itemName, itemAmount, contentMode);
        }
        else
        {
            UserData.current.cards.AddCards(asset, (int)quantity, true, source, subSource, itemType, asset.GetDisplayName(), itemAmount, contentMode);
        }
    }

    public override CrateItemDataBase GenerateReward()
    {
        return this;
    }

    public override string GetRewardName()
    {
        return asset.GetDisplayName();
    }

    public override Sprite GetRewardIcon()
    {
        return asset.GetDisplayIcon();
    }

    /// <summary>
    /// True only for a character or costume already unlocked in permanent progress, whatever the
    /// current content mode; business data or any other asset gives false.
    /// </summary>
    public override bool CanRewardForEvent()
    {
        bool result = false;
        UserProgressData permanentProgress = UserData.current.GetUserProgressDataFromContent(UserData.Content.Permanent);

        CharacterData characterData = asset as CharacterData;
        CostumeData costumeData = asset as CostumeData;

        if (characterData != null)
        {
            result = UserData.current.IsUnlocked(UpgradeableType.Character, characterData, permanentProgress);
        }
        else if (costumeData != null)
        {
            result = UserData.current.IsUnlocked(UpgradeableType.Costume, costumeData, permanentProgress);
        }

        return result;
    }

    public string GetCardType()
    {
        return asset.GetLegacyCardType();
    }

    public override void CreateRewardEffect(double quantity, Vector2 worldPoint)
    {
        GameObject cardBreakpointPrefab = DataManager.instance.eventData.mapConfiguration.cardBreakpointPrefab;
        GameObject instance = GameObject.Instantiate(cardBreakpointPrefab);
        // SetParent with false keeps the prefab's local transform, and the position is set
        // afterwards so the object lands on worldPoint; the prefab needs a BreakpointCardReward
        // component to receive the quantity and this item.
        instance.transform.SetParent(ScreenManager.instance.mapScreen.transform, false);
        instance.transform.position = worldPoint;
        BreakpointCardReward breakpoint = instance.GetComponent<BreakpointCardReward>();
        breakpoint.SetupFromEventReward(quantity, this);
    }

    public bool CanAwardCard()
    {
        return this.asset.CanAwardCard();
    }

    public bool CanUnlock()
    {
        return this.asset.CanUnlock();
    }

    public bool IsUnlocked()
    {
        return this.asset.IsUnlocked();
    }

    public string GetDisplayName()
    {
        return this.asset.GetDisplayName();
    }

    public Sprite GetDisplayIcon()
    {
        return this.asset.GetDisplayIcon();
    }

    public string GetLegacyCardType()
    {
        return this.asset.GetLegacyCardType();
    }

    public UpgradeableType GetAssociatedUpgradeableType()
    {
        return this.asset.GetAssociatedUpgradeableType();
    }
}
