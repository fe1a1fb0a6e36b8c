/*
 * Dialog showing one character's card: artwork, level, card progress, the perks the next level
 * changes, costumes, and either unlocked details or locked details with shard progress or an
 * unlock season. Show(Character) must be called first; it stores the character, subscribes to its
 * upgrade and costume-equip events and the selector's card presses, then runs Setup for the
 * lock-dependent layout and Refresh for upgrade-dependent values. Upgrades rerun Refresh, costume
 * equips redraw the model, and OnDestroy removes these subscriptions. As a duplicatable it reports
 * readiness from its animator and duplicates only the upgrade button.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using SoltaVex.Services.AssetManagement;

public class UpgradeCharacterCardDialog : DialogBase, IDuplicatable
{
    [Header("General")]

    [SerializeField]
    private Image _underlay = default;

    [SerializeField]
    private Image _background = default;

    [SerializeField]
    private TextMeshProUGUI _nameText = default;

    [Header("Character")]

    [SerializeField]
    private Transform _characterContainer = default;

    [SerializeField]
    private bool _costumeParticlesEnabled = default;

    [SerializeField]
    private Transform _particlesContainer = default;
    
    [WeakReference]
    [SerializeField]
    private AssetReferencePrefab _particleBurst = default;

    [SerializeField]
    private UpgradeButton _upgradeButton = default;

    [Header("Character Unlocked")]

    [SerializeField]
    private GameObject _rarityContainer = default;

    [SerializeField]
    private TextMeshProUGUI _rarityText = default;

    [SerializeField]
    private GameObject _characterDetailsContainer = default;

    [SerializeField]
    private Image _affectsBusinessImage = default;

    [SerializeField]
    private TextMeshProUGUI _levelText = default;

    [SerializeField]
    private Slider _progressBar = default;

    [SerializeField]
    private TextMeshProUGUI _progressText = default;

    [Header("Character Locked")]

    [SerializeField]
    private SeasonUnlockDisplay _seasonUnlockDisplay;

    [SerializeField]
    private GameObject _characterLockedDetailsContainer = default;

    [SerializeField]
    private TextMeshProUGUI _characterLockedDescriptiontext = default;

    [Header("Upgrading")]

    [SerializeField]
    private Transform _upgradePerkItemContainer = default;

    [SerializeField]
    private GameObject _upgradePerkItemPrefab = default;

    [Header("Costumes")]

    [SerializeField]
    private Button _costumeBonusesButton = default;

    [SerializeField]
    private TextMeshProUGUI _viewCostumeBonusesText = default;

    [SerializeField]
    private PagedCostumeSelector _costumeSelector;

    [SerializeField]
    private TextMeshProUGUI _noCostumesText = default;

    [Header("Shards")]

    [SerializeField]
    private GameObject _shardDetailsContainer = default;

    [SerializeField]
    private TextMeshProUGUI _shardDetailsText = default;

    [SerializeField]
    private Image _shardIcon = default;

    [SerializeField]
    private Slider _shardProgressBar = default;

    [SerializeField]
    private TextMeshProUGUI _shardProgressBarText = default;

    [Header("Repeaters")]

    [SerializeField]
    private RectTransform _repeaterDetailsSpacer = default;
    
    [SerializeField]
    private RectTransform _repeaterTimerContainer = default;
    
    [SerializeField]
    private RepeaterTimerDisplay _repeaterTotalTimeDisplay = default;
    
    [SerializeField]
    private RepeaterTimerDisplay _repeaterRemainingTimeDisplay = default;

    private Character _character;
    /// <summary>
    /// Read once in Show; Setup and Refresh branch on it, and it is not read again on upgrade.
    /// </summary>
    private bool _isCharacterUnlocked;
    private Animator _animator;
    private ParticleSystem _particleBurstSystem;
    /// <summary>
    /// False during the first Refresh inside Show and true afterwards; passed on to the costume
    /// selector's UpdateDisplays.
    /// </summary>
    private bool _isInitialized;
    private bool _isShowingCostumeCards;

    public UpgradeButton upgradeButton
    {
        get { return _upgradeButton; }
    }
    
    public Character character
    {
        get { return _character; }
    }

    public void Show(Character character)
    {
        // Set Character
        _character = character;
        // Both subscriptions are removed in OnDestroy; costume equips redraw only the character
        // model, while upgrades run a full Refresh.
        _character.onUpgraded += HandleCharacterUpgraded;
        _character.characterData.onCostumeEquip += UpdateMainCharacterDisplay;
        _isCharacterUnlocked = _character.characterData.IsUnlocked();
        // The animator is looked up only here, so before Show IsReadyToDuplicate finds none and
        // reports ready.
        _animator = GetComponent<Animator>();
        var configData = DataManager.instance.coreConfigurationData;
        //Setup Background
        var rarity = _isCharacterUnlocked ? character.GetRarity() : ItemRarity.None;
        _background.sprite = configData.GetPanelBackingForRarity(UpgradeableType.Character, rarity);

        // Costume cards show only from the configured minimum permanent season onward, e.g. a
        // minimum of 3 shows them in season 3 but not season 2; card buttons work only for
        // unlocked characters.
        _isShowingCostumeCards = UserData.current.permanentSeasonNumber >= configData.minSeasonForCostumes;        _costumeSelector.Setup(_character.characterData,_isShowingCostumeCards, false);
        _costumeSelector.onCardPressed += OnCostumeCardPressed;
        _costumeSelector.ToggleCostumeCardButtonsEnabled(_isCharacterUnlocked);

        // Setup Button Event
        _upgradeButton.onUpgradeFlowStart += Close;
        
        unloadAssetAfterClose = true;

        // Setup lays out the parts that depend only on the lock state; Refresh fills the values an
        // upgrade changes and is the only part rerun later.
        Setup();
        Refresh();

        _isInitialized = true;
    }

    public void OnDestroy()
    {
        _costumeSelector.onCardPressed -= OnCostumeCardPressed;
        _costumeSelector.CleanupDisplays();

        if (_character != null)
        {
            _character.onUpgraded -= HandleCharacterUpgraded;
            _character.characterData.onCostumeEquip -= UpdateMainCharacterDisplay;
            _character = null;
        }
    }

    public void HandleCharacterUpgraded(IUpgradeable character)
    {
        // Events for other upgradeables are ignored; the comparison is by reference.
        if(character == _character)
        {
            Refresh();
        }
    }

    private void Setup()
    {
        _characterDetailsContainer.SetActive(_isCharacterUnlocked);
        _characterLockedDetailsContainer.SetActive(!_isCharacterUnlocked);

        if (_isCharacterUnlocked)
        {
            _affectsBusinessImage.sprite = DataManager.instance.coreConfigurationData.artConfigurationData.GetCharacterInfluenceIcon(_character.characterData);
            _nameText.text = _character.characterData.displayName.ToUpper();
            _rarityContainer.SetActive(true);
            _seasonUnlockDisplay.Show(false);

            var isRepeater = RepeaterUtilities.IsCharacterRepeater(_character.characterData);
            var isCostumeBonusButtonInteractable = !isRepeater;
            var isCostumeAvailable = _costumeSelector.costumeCount > 1;
            // The first argument sets visibility and the second interactability, so a repeater
            // hides the button, and a non-repeater with one or no costume shows it disabled with
            // the unavailable text.
            ShowCostumeBonusesButton(isCostumeBonusButtonInteractable, isCostumeAvailable);
            ShowShardDetails(false);

            ShowRepeaterDetails(isRepeater);

            // Opening an unlocked character's card clears its new-character badge.
            BadgeNotificationService.instance.ResetNewCharacterFlag(_character);
        }
        else
        {
            // Locked Epic and Legendary characters show their rarity; any other rarity shows the
            // next unlock season instead.
            var showRarity = _character.characterData.characterRarity == ItemRarity.Epic || _character.characterData.characterRarity == ItemRarity.Legendary;
            _nameText.text = DataManager.instance.uiLocalizationSettings.locked;
            _rarityContainer.SetActive(showRarity);

            var showSeasonUnlock = !showRarity;
            _seasonUnlockDisplay.Show(showSeasonUnlock);
            if (showSeasonUnlock)
            {
                _seasonUnlockDisplay.Setup(DataManager.instance.uiLocalizationSettings.upgradeCharacterUnlockSeason, _character.characterData);
            }

            ShowCostumeBonusesButton(false, false);

            // Shard details appear only for locked characters with shard data, and the new-shard
            // badge is cleared when the shard is found.
            var shardData = _character.characterData.shardData;
            var showShards = shardData != null;
            ShowShardDetails(showShards);

            if (showShards)
            {
                var shardType = shardData.GetShardType();
                var shard = ShardUtilities.GetShard(shardType);
                if (shard != null)
                {
                    BadgeNotificationService.instance.ResetNewShardFlag(shard);
                }
            }

            ShowRepeaterDetails(false);
        }

        // Rarity text is set in both branches, even when its container is hidden.
        _rarityText.text = _character.characterData.characterRarity.ToString();

        UpdateMainCharacterDisplay();

        // The no-costumes message appears only with zero costumes, worded by whether the user is
        // in permanent content.
        var showCostumeText = _costumeSelector.costumeCount == 0;
        ShowNoCostumesText(showCostumeText);
    }

    private void ShowCostumeBonusesButton(bool show, bool isButtonInteractable)
    {
        _costumeBonusesButton.gameObject.SetActive(show);
        _costumeBonusesButton.interactable = isButtonInteractable;

        // Interactability also picks the label: the bonuses text when interactable, the
        // unavailable text otherwise.
        if (isButtonInteractable)
        {
            _viewCostumeBonusesText.text = DataManager.instance.uiLocalizationSettings.upgradeCharacterViewCostumeBonuses;
        }
        else
        {
            _viewCostumeBonusesText.text = DataManager.instance.uiLocalizationSettings.unavailable;
        }
    }

    private void ShowNoCostumesText(bool show)
    {
        _noCostumesText.gameObject.SetActive(show);

        if (show)
        {
            if (UserData.current.contentMode == UserData.Content.Permanent)
            {
                _noCostumesText.text = DataManager.instance.uiLocalizationSettings.upgradeCharacterNoCostumes.GetLocalized();
            }
            else
            {
                _noCostumesText.text = DataManager.instance.uiLocalizationSettings.upgradeCharacterNoEventCostumes.GetLocalized();
            }
        }
    }

    void ShowShardDetails(bool show)
    {
        _shardDetailsContainer.SetActive(show);

        if (show)
        {
            var artConfig = DataManager.instance.coreConfigurationData.artConfigurationData;
            _shardIcon.sprite = artConfig.shardsMiniWhiteOutlineIcon;
            _shardDetailsText.text = DataManager.instance.uiLocalizationSettings.characterLockedShardDescription;
        }
    }

    void ShowRepeaterDetails(bool show)
    {
        // The spacer and timer container toggle together; the two timer displays are set up only
        // when shown.
        _repeaterDetailsSpacer.gameObject.SetActive(show);
        _repeaterTimerContainer.gameObject.SetActive(show);

        if(show)
        {
            _repeaterRemainingTimeDisplay.Setup(_character.characterData);
            _repeaterTotalTimeDisplay.Setup(_character.characterData);
        }
    }

    public void Refresh()
    {
        _levelText.text = string.Format("{0}", _character.level);

        // Progress is owned cards over required cards, e.g. 3 of 10 gives 0.3 and 3/10; with no
        // cost data the bar is full and shows the complete text.
        var costs = _character.GetUpgradeCosts();
        if (costs != null)
        {
            var cardType = _character.characterData.GetLegacyCardType();
            var currentCardAmount = UserData.current.cards.GetCardAmount(cardType);

            _progressBar.value = (float)currentCardAmount / (float)costs.cards;
            _progressText.text = string.Format("{0}/{1}", currentCardAmount, costs.cards);
        }
        else
        {
            _progressBar.value = 1;
            _progressText.text = DataManager.instance.uiLocalizationSettings.complete;
        }

        //Cleanup Old Items
        var spawnedItems = _upgradePerkItemContainer.GetComponentsInChildren<UpgradePerkItem>(true);
        foreach (var obj in spawnedItems)
        {
            if(obj != null)
            {
                // Destroy takes effect at the end of the frame, so detaching first keeps old rows
                // from sitting beside the new ones until then; inactive rows are included in the
                // search too.
                obj.transform.SetParent(null);
                Destroy(obj.gameObject);
            }
        }

        //Add New Items
        TryCreatePerkItem(UpgradePerkType.Reward);
        TryCreatePerkItem(UpgradePerkType.Payout); 
        TryCreatePerkItem(UpgradePerkType.TimerReduction);
        TryCreatePerkItem(UpgradePerkType.Discount);
        TryCreatePerkItem(UpgradePerkType.TapPower);

        //Shard Info
        var shardData = _character.characterData.shardData;
        // Shard progress is owned shards over those required to unlock, e.g. 25 of 50 gives 0.5
        // and 25/50.
        var showShards = !_isCharacterUnlocked && shardData != null;
        if (showShards)
        {
            var shardType = _character.characterData.shardData.GetShardType();
            var amount = ShardUtilities.GetShardAmount(shardType);
            var cost = shardData.characterUnlockData.requiredShards;
            _shardProgressBar.value = (float)amount / (float)cost;
            _shardProgressBarText.text = string.Format("{0}/{1}", amount, cost);
        }

        // The upgrade button is set up last so it reflects the refreshed character.
        _costumeSelector.UpdateDisplays(_isInitialized);
        _upgradeButton.Setup(_character);
    }

    private void UpdateMainCharacterDisplay()
    {
        // Called from Setup and on each costume equip; locked characters have their model grayed
        // after it is added.
        CostumeDisplay.AddAndScalePrefabToTransform(_character.characterData.largePrefab, _characterContainer.transform);

        if (!_isCharacterUnlocked)
        {
            GrayScaleUI.AddToChildren(_characterContainer.transform, 1);
        }
    }

    private void TryCreatePerkItem(UpgradePerkType perkType)
    {
        // A row appears if the next level grants the perk or any earlier level already did, e.g. a
        // payout perk gained at level 2 still has a row at level 5.
        var hasCurrentPerk = _character.characterData.HasUpgradePerkAtLevel(perkType, _character.level + 1);
        var shouldShowDisabled = _character.characterData.HasUpgradePerkAtPreviousLevels(perkType);
        if (hasCurrentPerk || shouldShowDisabled)
        {
            var newItem = Instantiate(_upgradePerkItemPrefab);
            var upgradePerkItem = newItem.GetComponent<UpgradePerkItem>();
            if(upgradePerkItem != null)
            {
                upgradePerkItem.Setup(_character, perkType);
                // Parented with worldPositionStays false so the row takes the container's layout
                // space rather than keeping a world position.
                upgradePerkItem.transform.SetParent(_upgradePerkItemContainer, false);
            }
        }
    }

    public void HandleCostumeBonusesButtonPressed()
    {
        // Opens the bonus listing dialog asynchronously and hands it this character once it
        // exists.
        ScreenManager.instance.ShowDialogAsync("BonusListingDialog", true, false,
            (BonusListingDialog dialog) =>
            {
                dialog.Setup(_character);
            });
    }

    private void OnCostumeCardPressed(CostumeCardDisplay cardDisplay, CostumeData costumeData)
    {
        // Pressing the already equipped costume does nothing; otherwise every badge is cleared
        // before the pressed card's badge is set, so only one shows.
        if(_character.characterData.currentCostumeData != costumeData)
        {
            _costumeSelector.UnequipAll();
            cardDisplay.showEquippedBadge = true;
            _character.characterData.EquipCostume(costumeData);
            // Reports the costume change by name to the Mentor service.
            SoltaVex.Services.Mentor.Mentor.Instance.SendEvent(new TPBActionEvent("ChangeCostume", costumeData.name));

            if(_costumeParticlesEnabled)
            {
                // The burst is instantiated once on first use and replayed afterwards, child
                // systems included.
                if(_particleBurstSystem == null)
                {
                    var newObject = Instantiate(_particleBurst.asset);
                    newObject.transform.SetParent(_particlesContainer, false);
                    _particleBurstSystem = newObject.GetComponent<ParticleSystem>();
                }

                _particleBurstSystem.Play(true);
            }
        }
    }
                
    #region IDuplicatable
    public bool IsReadyToDuplicate()
    {
        // Ready once the current state on layer 0 has reached its end at least once, that is
        // normalized time 1 or more; with no animator it is always ready.
        return _animator != null ? _animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1 : true;
    }

    public GameObject CreateVisualDuplicate()
    {
        // Duplicates only the upgrade button's object, not the whole dialog.
        var obj = Instantiate(upgradeButton.gameObject);
        return obj;
    }

    #endregion

    public CostumeCardDisplay GetCostumeCard(CostumeData costumeData)
    {
        return _costumeSelector.FindCard(costumeData);
    }

    protected override void HandleBackButtonPressed()
    {
        // This dialog shouldn't be closeable when showing a child dialog. If we force it closed here we will run into other
        // issues related to unloading the AssetBundle too early.
        if(ScreenManager.instance.GetDialog<UpgradeCostumeDialog>() != null || ScreenManager.instance.GetDialog<BonusListingDialog>() != null)
        {
            return;
        }

        // Otherwise the back button closes exactly as the close button does.
        HandleCloseButtonPress();
    }
}
