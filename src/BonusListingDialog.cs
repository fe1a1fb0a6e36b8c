/*
 * Lists, in pages, the stat bonuses that apply to a business or a character. Setup creates a fresh
 * Paginator, builds a header and bonus rows for a Business or a Character, then draws the current
 * page. Rows are created inactive under _bonusContainer and added to the paginator, and
 * UpdatePagedDisplay decides which ones are visible. Rows come from characters' own upgrade perks
 * and from unlocked costumes with bonuses, and most are kept only when a multiplier is above 1 at
 * the current or next level. The page buttons move the paginator and redraw.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BonusListingDialog : DialogBase
{
    /// <summary>
    /// Snapshot of one costume's bonuses for a character, pairing each bonus with its combined perk
    /// at the costume's current level and at the next level.
    /// </summary>
    class CostumeBonusInfo
    {
        CharacterData _characterData;
        CostumeData _costumeData;
        List<UpgradePerk> _currentPerks;
        List<UpgradePerk> _nextPerks;

        public CostumeBonusInfo(CharacterData characterData, Costume costume)
        {
            _characterData = characterData;
            _costumeData = costume.costumeData;
            // Both lists have one entry per element of costumeData.bonuses, in the same order, so
            // index i in either list belongs to bonuses[i]; CreateBonusList relies on this. Each
            // entry merges the additive perks from GetPerksUpToUpgradeLevel into one perk, using
            // costume.level for the current list and costume.level + 1 for the next.
            _currentPerks = _costumeData.bonuses.Select(x => UpgradePerkUtilities.CombineAdditivePerks<UpgradePerk>(x.GetPerksUpToUpgradeLevel(costume.level), true)).ToList();
            _nextPerks = _costumeData.bonuses.Select(x => UpgradePerkUtilities.CombineAdditivePerks<UpgradePerk>(x.GetPerksUpToUpgradeLevel(costume.level + 1), true)).ToList();
        }

        public CharacterData characterData
        {
            get
            {
                return _characterData;
            }
        }

        public CostumeData costumeData
        {
            get
            {
                return _costumeData;
            }
        }

        /// <summary>
        /// Read-only views stop callers from changing the cached perk lists.
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<UpgradePerk> currentPerks
        {
            get
            {
                return _currentPerks.AsReadOnly();
            }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<UpgradePerk> nextPerks
        {
            get
            {
                return _nextPerks.AsReadOnly();
            }
        }
    }

    [SerializeField] Image _background;

    [Header("Business Header")]
    [SerializeField] GameObject _headerBusiness;
    [SerializeField] TextMeshProUGUI _headerBusinessNameText;
    [SerializeField] TextMeshProUGUI _headerBusinessCashPerSecLabel;
    [SerializeField] TextMeshProUGUI _headerBusinessCashPerSecText;
    [SerializeField] TextMeshProUGUI _headerBusinessPayoutText;
    [SerializeField] TextMeshProUGUI _headerBusinessDurationText;

    [Header("Character Header")]
    [SerializeField] GameObject _headerCharacter;
    [SerializeField] TextMeshProUGUI _headerCharacterTitleText;
    [SerializeField] Image _headerCharacterInfluenceIcon;
    [SerializeField] Transform _headerCharacterPerksContainer;
    [SerializeField] GameObject _headerCharacterPerkPrefab;

    [Header("Stat Listing")]
    [SerializeField] Transform _bonusContainer;
    [SerializeField] CustomLayoutGroup _bonusLayoutGroup;
    /// <summary>
    /// Page size passed to the Paginator on each Setup, together with _allowPartialPages.
    /// </summary>
    [SerializeField] int _numBonusesPerPage = 9;
    [SerializeField] GameObject _bonusPrefab;
    [SerializeField] bool _allowPartialPages = true;

    [Header("Paging")]
    [SerializeField] Button _nextPageButton;
    [SerializeField] Button _previousPageButton;

    /// <summary>
    /// Replaced on every Setup; it holds the rows added by the Create methods and the page position
    /// that UpdatePagedDisplay and the page buttons use.
    /// </summary>
    Paginator _bonusPaginator;

    public void Setup(IUpgradeable upgradeable)
    {
        // Setup must run before the page buttons are used, because they call into this paginator.
        _bonusPaginator = new Paginator(_numBonusesPerPage, _allowPartialPages);

        // Only Business and Character are handled; any other IUpgradeable gets no header setup and
        // no rows.
        if (upgradeable is Business)
        {
            SetupBusiness(upgradeable as Business);
        }
        else if (upgradeable is Character)
        {
            SetupCharacter(upgradeable as Character);
        }

        // Draws the paginator's current page once all rows exist, which also sets the page
        // buttons.
        UpdatePagedDisplay();
    }

    void SetupBusiness(Business business)
    {
        _headerBusiness.SetActive(true);
        _headerCharacter.SetActive(false);

        // -- Header Setup
        _headerBusinessNameText.text = business.GetDisplayName();

        double payout = business.businessData.GetPayout(business.level, business.payoutMultiplier);
        double duration = business.businessData.GetTimerDuration(business.level, business.timerReductionMultiplier);
        // Cash per second is payout divided by timer duration: a payout of 100 every 4 s gives 25.
        // A zero or negative duration falls back to the payout itself, so there is no division by
        // zero.
        double cashPerSec = (duration > 0) ? (payout / duration) : payout;
        _headerBusinessCashPerSecLabel.text = DataManager.instance.uiLocalizationSettings.allStatsCashPerSec.GetLocalized();
        // The rate is shown only when the business is built and has auto collect; otherwise the
        // localized not-applicable text is used.
        if (business.isBuilt && business.hasAutoCollect)
        {
            _headerBusinessCashPerSecText.text = FormattingUtilities.GetFormattedNumber(cashPerSec, false, true);
        }
        else
        {
            _headerBusinessCashPerSecText.text = DataManager.instance.uiLocalizationSettings.notApplicable.GetLocalized();
        }

        // Durations of 60 seconds or more use the friendly time format; shorter ones show two
        // decimals with an s suffix, so 12.5 becomes 12.50s.
        if (duration >= 60)
        {
            _headerBusinessDurationText.text = FormattingUtilities.GetFormattedFriendlyTimeWithSpaces(System.TimeSpan.FromSeconds(duration));
        }
        else
        {
            _headerBusinessDurationText.text = duration.ToString("0.00") + "s";
        }

        _headerBusinessPayoutText.text = FormattingUtilities.GetFormattedNumber(payout, false, true);

        // -- Bonuses Setup

        IEnumerable<Character> validCharacters = UserData.current.characters;

        // Every character the user owns is checked. A character adds rows here only through a
        // direct business perk, or through costume bonuses that pass the business filter in
        // CreateBonusList.
        foreach (Character character in validCharacters)
        {
            // Get the character's own upgrade payout and speed perks
            CharacterData charData = character.characterData;

            // A character's own perk counts only when its role is BusinessModifier and it
            // influences all businesses, or exactly this one as compared by BusinessData
            // reference.
            bool hasCharacterBonusPerk = (charData.characterRoleType == CharacterRoleType.BusinessModifier);
            bool influencesAllBusinesses = (hasCharacterBonusPerk && charData.businessInfluence == BusinessInfluence.All);
            bool influencesThisBusiness = (hasCharacterBonusPerk && charData.businessInfluence == BusinessInfluence.One && charData.upgradeBusinessData == business.businessData);
            if (influencesAllBusinesses || influencesThisBusiness)
            {
                double currMultiplier = character.GetPayoutMultiplier();
                double nextMultiplier = character.GetPayoutMultiplier(character.GetUpgradeLevel() + 1);
                // A row is added when either the current or the next-level multiplier is above 1.
                // For example, 1.0 now and 1.2 next still lists the coming payout bonus, while 1.0
                // at both levels is skipped.
                if (currMultiplier > 1f || nextMultiplier > 1f)
                {
                    CreateBonusPerkItemForBusiness(charData, charData.upgradeBusinessData, charData.businessInfluence, UpgradePerkType.Payout, currMultiplier, nextMultiplier);
                }

                // The same two variables are reused for the timer-reduction multiplier, with the
                // same filter.
                currMultiplier = character.GetTimerReductionMultiplier();
                nextMultiplier = character.GetTimerReductionMultiplier(character.GetUpgradeLevel() + 1);
                if (currMultiplier > 1f || nextMultiplier > 1f)
                {
                    CreateBonusPerkItemForBusiness(charData, charData.upgradeBusinessData, charData.businessInfluence, UpgradePerkType.TimerReduction, currMultiplier, nextMultiplier);
                }
            }

            // -- Collect all costume bonus information and add to the perk item list
            var costumeBonusData = charData.allCostumeData.Where(x => x.HasBonuses() && x.IsUnlocked());
            // Only unlocked costumes with bonuses are kept, and each is resolved to the user's
            // Costume so its level drives the perk lookup. These queries run lazily, when
            // CreateBonusList enumerates them.
            var costumes = costumeBonusData.Select(x => UserData.current.GetUpgradeableFromData<Costume>(UpgradeableType.Costume, x));
            // Passing business.businessData as the mask switches CreateBonusList to business
            // filtering.
            CreateBonusList(costumes.Select(x => new CostumeBonusInfo(charData, x)), business.businessData);
        }
    }

    void SetupCharacter(Character character)
    {
        // Character mode also swaps the panel background for the backing that matches the
        // character's rarity.
        _background.sprite = DataManager.instance
            .coreConfigurationData.GetPanelBackingForRarity(UpgradeableType.Character, character.GetRarity());

        _headerBusiness.SetActive(false);
        _headerCharacter.SetActive(true);
        _headerCharacterTitleText.text = DataManager.instance.uiLocalizationSettings.allStatsTitle.GetLocalized();
        _headerCharacterInfluenceIcon.sprite = DataManager.instance.coreConfigurationData.artConfigurationData.GetCharacterInfluenceIcon(character.characterData);

        // Header perk items are tried for these four perk types in this order and are parented
        // straight under the header container, outside the paginator.
        TryCreatePerkItem(character, UpgradePerkType.Payout);
        TryCreatePerkItem(character, UpgradePerkType.TimerReduction);
        TryCreatePerkItem(character, UpgradePerkType.Discount);
        TryCreatePerkItem(character, UpgradePerkType.TapPower);

        // -- Bonuses Setup
        var costumeBonuses = character.characterData.allCostumeData.Where(x => x.HasBonuses() && x.IsUnlocked());
        var costumes = costumeBonuses.Select(x => UserData.current.GetUpgradeableFromData<Costume>(UpgradeableType.Costume, x));
        CreateBonusList(costumes.Select(x => new CostumeBonusInfo(character.characterData, x)));
    }

    void TryCreatePerkItem(Character character, UpgradePerkType perkType)
    {
        // A perk item is shown if the next level grants the perk or an earlier level already did,
        // so a perk that first appears at the next level is still previewed.
        bool nextLevelHasPerk = character.characterData.HasUpgradePerkAtLevel(perkType, character.level + 1);
        bool hasCurrentPerk = character.characterData.HasUpgradePerkAtPreviousLevels(perkType);
        if (nextLevelHasPerk || hasCurrentPerk)
        {
            GameObject perkItemObj = Instantiate(_headerCharacterPerkPrefab);
            UpgradePerkItem perkItem = perkItemObj.GetComponent<UpgradePerkItem>();
            if (perkItem != null)
            {
                perkItem.Setup(character, perkType, false);
                perkItem.transform.SetParent(_headerCharacterPerksContainer, false);
            }
        }
    }

    /// <summary>
    /// Turns costume bonuses into paged rows. With businessMask null, the rows describe a
    /// character's costumes. With a BusinessData, only bonuses affecting all businesses or that
    /// exact business are kept.
    /// </summary>
    void CreateBonusList(IEnumerable<CostumeBonusInfo> bonusInfos, BusinessData businessMask = null)
    {
        // -- Collect all costume bonus information and add to the perk item list
        foreach (CostumeBonusInfo info in bonusInfos)
        {
            // Go through each bonus and add ugprade perk info
            List<CostumeBonusData> bonusDataList = info.costumeData.bonuses.ToList();
            for (int i = 0; i < bonusDataList.Count; ++i)
            {
                CostumeBonusData bonusData = bonusDataList[i];
                // Index i lines up with bonuses because CostumeBonusInfo builds its perk lists in
                // the same order.
                UpgradePerk currentPerk = info.currentPerks[i];
                UpgradePerk nextLevelPerk = info.nextPerks[i];

                // In character mode, a Player-influence bonus always gets a tap power row, without
                // the above-1 check used for payout and speed.
                if (bonusData.businessInfluence == BusinessInfluence.Player && businessMask == null)
                {
                    CreateBonusPerkItemForCharacter(bonusData, info.costumeData.displayName, UpgradePerkType.TapPower, currentPerk.tapPowerMultiplier, nextLevelPerk.tapPowerMultiplier);
                }
                else if (businessMask == null)
                {
                    // Payout and speed rows in character mode use the same filter: the current or
                    // the next-level multiplier must be above 1.
                    if (currentPerk.payoutMultiplier > 1f || nextLevelPerk.payoutMultiplier > 1f)
                    {
                        CreateBonusPerkItemForCharacter(bonusData, info.costumeData.displayName, UpgradePerkType.Payout, currentPerk.payoutMultiplier, nextLevelPerk.payoutMultiplier);
                    }

                    if (currentPerk.speedMultiplier > 1f || nextLevelPerk.speedMultiplier > 1f)
                    {
                        CreateBonusPerkItemForCharacter(bonusData, info.costumeData.displayName, UpgradePerkType.TimerReduction, currentPerk.speedMultiplier, nextLevelPerk.speedMultiplier);
                    }
                }
                else
                {
                    // In business mode, bonuses affecting all businesses are kept with All
                    // influence, and bonuses whose upgradeBusinessData is this exact business are
                    // kept with One; all others are dropped.
                    if (bonusData.businessInfluence == BusinessInfluence.All)
                    {
                        if (currentPerk.payoutMultiplier > 1f || nextLevelPerk.payoutMultiplier > 1f)
                        {
                            CreateBonusPerkItemForBusiness(info.characterData, businessMask, BusinessInfluence.All, UpgradePerkType.Payout, currentPerk.payoutMultiplier, nextLevelPerk.payoutMultiplier, info.costumeData.displayName);
                        }

                        if (currentPerk.speedMultiplier > 1f || nextLevelPerk.speedMultiplier > 1f)
                        {
                            CreateBonusPerkItemForBusiness(info.characterData, businessMask, BusinessInfluence.All, UpgradePerkType.TimerReduction, currentPerk.speedMultiplier, nextLevelPerk.speedMultiplier, info.costumeData.displayName);
                        }
                    }
                    else if (bonusData.upgradeBusinessData == businessMask)
                    {
                        if (currentPerk.payoutMultiplier > 1f || nextLevelPerk.payoutMultiplier > 1f)
                        {
                            CreateBonusPerkItemForBusiness(info.characterData, businessMask, BusinessInfluence.One, UpgradePerkType.Payout, currentPerk.payoutMultiplier, nextLevelPerk.payoutMultiplier, info.costumeData.displayName);
                        }

                        if (currentPerk.speedMultiplier > 1f || nextLevelPerk.speedMultiplier > 1f)
                        {
                            CreateBonusPerkItemForBusiness(info.characterData, businessMask, BusinessInfluence.One, UpgradePerkType.TimerReduction, currentPerk.speedMultiplier, nextLevelPerk.speedMultiplier, info.costumeData.displayName);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Builds one paged row for a bonus that affects a business. A non-null costumeName marks a
    /// costume source: the costume sub icon shows and the costume name replaces the character's
    /// short name. The head sprite is the character's in both cases.
    /// </summary>
    void CreateBonusPerkItemForBusiness(CharacterData characterData, BusinessData businessData, BusinessInfluence influence, UpgradePerkType perkType, double currentLevelMult, double nextLevelMult, string costumeName = null)
    {
        bool isCostume = (costumeName != null);

        GameObject bonusItemObj = Instantiate(_bonusPrefab);
        CostumePerkItem bonusItem = bonusItemObj.GetComponent<CostumePerkItem>();
        bonusItem.ToggleCostumeSubIcon(isCostume);
        bonusItem.SetSourceIcon(characterData.defaultHeadSprite, true);
        bonusItem.SetSourceName(isCostume ? costumeName : characterData.shortDisplayName);
        // The influence icon is looked up from the influence kind and business data passed in, so
        // the caller decides which business the icon shows.
        bonusItem.SetInfluenceIcon(DataManager.instance.coreConfigurationData.GetInfluenceIcon(influence, businessData));
        bonusItem.SetInfluenceTypeIcon(perkType);
        bonusItem.SetMultipliers(currentLevelMult, nextLevelMult, false);
        bonusItem.transform.SetParent(_bonusContainer, false);
        // Rows start inactive; UpdatePagedDisplay turns on only those on the current page.
        bonusItemObj.SetActive(false);

        _bonusPaginator.Add(bonusItem);
    }

    /// <summary>
    /// Row for a costume bonus in character mode. It shows the generic large costume icon and the
    /// costume name, and its influence icon comes from the bonus's own influence and business.
    /// </summary>
    void CreateBonusPerkItemForCharacter(CostumeBonusData bonus, string costumeName, UpgradePerkType perkType, double currentLevelMult, double nextLevelMult)
    {
        // -- Stat Bonus
        GameObject bonusItemObj = Instantiate(_bonusPrefab);
        CostumePerkItem bonusItem = bonusItemObj.GetComponent<CostumePerkItem>();
        bonusItem.ToggleCostumeSubIcon(false);
        bonusItem.SetSourceIcon(DataManager.instance.coreConfigurationData.costumeIconLarge.asset, false);
        bonusItem.SetSourceName(costumeName);
        bonusItem.SetInfluenceIcon(DataManager.instance.coreConfigurationData.GetInfluenceIcon(bonus.businessInfluence, bonus.upgradeBusinessData));
        bonusItem.SetInfluenceTypeIcon(perkType);
        bonusItem.SetMultipliers(currentLevelMult, nextLevelMult, false);
        bonusItem.transform.SetParent(_bonusContainer, false);
        bonusItemObj.SetActive(false);

        _bonusPaginator.Add(bonusItem);
    }

    /// <summary>
    /// Hides every child of _bonusContainer, not only the paginated rows, then turns on the items
    /// the paginator returns for the current page.
    /// </summary>
    void UpdatePagedDisplay()
    {
        // Disable all items
        foreach (Transform child in _bonusContainer)
        {
            child.gameObject.SetActive(false);
        }

        // Enable items on this page
        var pageItems = _bonusPaginator.GetCurrent().Select(x => x as CostumePerkItem);
        // Items are cast back to CostumePerkItem, since only CostumePerkItem rows are ever added
        // to the paginator.
        foreach (CostumePerkItem item in pageItems)
        {
            item.gameObject.SetActive(true);
        }

        // Update the content layout
        _bonusLayoutGroup.UpdateContents();

        // Configure controls
        _nextPageButton.interactable = _bonusPaginator.HasNextPage();
        // After each redraw, the two page buttons follow the paginator's HasNextPage and
        // HasPreviousPage.
        _previousPageButton.interactable = _bonusPaginator.HasPreviousPage();
    }

    public void HandleNextPageButtonPress()
    {
        // The display redraws only when the page actually changed; a failed move leaves it as it
        // is.
        if (_bonusPaginator.TryNextPage())
        {
            UpdatePagedDisplay();
        }
    }

    public void HandlePreviousPageButtonPress()
    {
        if (_bonusPaginator.TryPreviousPage())
        {
            UpdatePagedDisplay();
        }
    }
}
