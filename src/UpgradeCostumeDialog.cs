/*
 * Dialog for one costume: it shows the costume's card, its name on a rarity-based backing, bonus
 * rows comparing the current and next upgrade level, and an upgrade button. Setup resolves the
 * player's Costume and subscribes to its onUpgraded event, and OnClosed unsubscribes, so each
 * Setup pairs with one OnClosed. Each upgrade rebuilds the bonus rows, re-sets the button with its
 * locked flag false, and can play a particle burst. As a duplicatable, it hands out a copy of the
 * upgrade button's GameObject.
 */
using System;
using SoltaVex;
using SoltaVex.Services.AssetManagement;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeCostumeDialog : DialogBase, IDuplicatable
{
    public Action onEquip;

    public UpgradeButton upgradeButton { get { return _upgradeButton; } }

    [SerializeField] private Image _background;

    [SerializeField] private TextMeshProUGUI _nameText;


    [SerializeField] private Transform _cardContainer;
    [SerializeField, WeakReference] private AssetReferencePrefab _cardPrefab;

    [SerializeField] private bool _costumeParticlesEnabled;
    [SerializeField] private Transform _particlesContainer;
    [SerializeField, WeakReference] private AssetReferencePrefab _particleBurst;

    [SerializeField] private Transform _bonusesContainer;
    [SerializeField, WeakReference] private AssetReferencePrefab _bonusPrefab;
    [SerializeField] private TextMeshProUGUI _noBonusesText;

    [SerializeField] private TextMeshProUGUI _characterLockedDescription;
    [SerializeField] private UpgradeButton _upgradeButton;

    private Costume _costume;
    private CostumeData _costumeData;
    private CostumeCardDisplay _costumeCard;
    private CharacterData _characterData;

    /// <summary>
    /// Read once in Setup and reused by every later bonus rebuild.
    /// </summary>
    private bool _isCharacterUnlocked;

    private ParticleSystem _particleBurstSystem;

    public void Setup(CostumeData costumeData, CharacterData characterData)
    {
        _characterData = characterData;
        _isCharacterUnlocked = _characterData.IsUnlocked();
        _costumeData = costumeData;
        _costume = UserData.current.GetUpgradeableFromData<Costume>(UpgradeableType.Costume, _costumeData, null);
        _costume.onUpgraded += onCostumeUpgraded;

        _costumeCard = Instantiate(_cardPrefab.asset).GetComponent<CostumeCardDisplay>();
        _costumeCard.transform.SetParent(_cardContainer, false);
        _costumeCard.Setup(costumeData, CardProgressDisplayMode.PROGRESS_BAR);
        // The card is display-only here: its button is disabled and every badge and the details
        // button are hidden.
        _costumeCard.cardButton.enabled = false;
        _costumeCard.showDetailsButton = false;
        _costumeCard.showAffordableBadge = false;
        _costumeCard.showNewBadge = false;
        _costumeCard.showEquippedBadge = false;
        
        BadgeNotificationService.instance.ResetNewCostumeFlag(_costume);

        _background.sprite = DataManager.instance.coreConfigurationData.GetPanelBackingForRarity(UpgradeableType.Costume, _costumeData.rarity);

        _nameText.text = _costumeData.displayName;

        UpdateBonusDisplays();

        // The second argument is true while the character is still locked.
        _upgradeButton.Setup(_costume, !_isCharacterUnlocked);

    }

    protected override void OnClosed(DialogBase dialog)
    {
        // Unsubscribing before the base close stops later upgrades from rebuilding this dialog
        // after it closes.
        _costume.onUpgraded -= onCostumeUpgraded;
        Destroy(_costumeCard);
        base.OnClosed(dialog);
    }

    private void UpdateBonusDisplays()
    {
        // Old rows are removed first so repeated calls, such as one after each upgrade, don't
        // stack duplicates; Destroy is deferred to the end of the frame, so the old children still
        // exist for the rest of this call.
        foreach (Transform perk in _bonusesContainer)
        {
            Destroy(perk.gameObject);
        }

        int currentLevel = _costume.GetUpgradeLevel();
        // With no bonuses, only the no-bonus text is shown, and the locked description is hidden
        // whatever the lock state.
        if (_costumeData.bonusesCount <= 0)
        {
            _characterLockedDescription.gameObject.SetActive(false);
            _noBonusesText.gameObject.SetActive(true);
            _noBonusesText.text = DataManager.instance.uiLocalizationSettings.noCostumeBonusDescription;
        }
        else
        {
            if (!_isCharacterUnlocked)
            {
                _characterLockedDescription.gameObject.SetActive(true);
                _characterLockedDescription.text = DataManager.instance.uiLocalizationSettings.characterLockedCostumeDescription;
            }
            else
            {
                _characterLockedDescription.gameObject.SetActive(false);
            }

            _noBonusesText.gameObject.SetActive(false);
            foreach (CostumeBonusData currentBonusData in _costumeData.bonuses)
            {
                // Perks are aggregated up to the current level and up to the next; at level 2, for
                // example, this combines levels up to 2 and up to 3, giving each row its before
                // and after multipliers.
                UpgradePerk currentPerksAggregate = UpgradePerkUtilities.CombineAdditivePerks<UpgradePerk>(currentBonusData.GetPerksUpToUpgradeLevel(currentLevel), true);
                UpgradePerk nextPerksAggregate = UpgradePerkUtilities.CombineAdditivePerks<UpgradePerk>(currentBonusData.GetPerksUpToUpgradeLevel(currentLevel + 1), true);
                // A tap bonus always yields one tap-power row; other bonuses add a payout row and
                // a timer row only when either level's multiplier exceeds 1, so a bonus with both
                // values at 1 or below adds no row.
                if (currentBonusData.businessInfluence == BusinessInfluenceType.Tap)
                {
                    CreatePerkItem(currentBonusData, UpgradePerkType.TapPower, currentPerksAggregate.tapPowerMultiplier, nextPerksAggregate.tapPowerMultiplier);
                }
                else
                {
                    if (currentPerksAggregate.payoutMultiplier > 1 || nextPerksAggregate.payoutMultiplier > 1)
                    {
                        CreatePerkItem(currentBonusData, UpgradePerkType.Payout, currentPerksAggregate.payoutMultiplier, nextPerksAggregate.payoutMultiplier);
                    }
                    if (currentPerksAggregate.speedMultiplier > 1 || nextPerksAggregate.speedMultiplier > 1)
                    {
                        CreatePerkItem(currentBonusData, UpgradePerkType.TimerReduction, currentPerksAggregate.speedMultiplier, nextPerksAggregate.speedMultiplier);
                    }
                }
            }
            // Cleared only after every row was built with its earlier value through
            // CreatePerkItem; the no-bonus branch leaves the flag unchanged.
            _costume.IsUpgradedWhenShowUp = false;
        }
    }

    private void CreatePerkItem(CostumeBonusData bonus, UpgradePerkType perkType, double currentLevelMult, double nextLevelMult)
    {
        CostumePerkItem perk = Instantiate(_bonusPrefab.asset, _bonusesContainer).GetComponent<CostumePerkItem>();

        perk.SetInfluenceIcon(DataManager.instance.coreConfigurationData.GetInfluenceIcon(bonus.businessInfluence, bonus.upgradeBusinessData));

        perk.SetInfluenceTypeIcon(perkType);
        // The third argument is the costume's IsUpgradedWhenShowUp flag as it stands when this row
        // is created.
        perk.SetMultipliers(currentLevelMult, nextLevelMult, _costume.IsUpgradedWhenShowUp);
    }

    private void onCostumeUpgraded(IUpgradeable costume)
    {
        UpdateBonusDisplays();

        _upgradeButton.Setup(_costume, false);

          if (_costumeParticlesEnabled)
          {
              // The burst object is created on the first upgrade and reused for later ones.
              if (_particleBurstSystem == null)
              {
                  GameObject currentEffect = Instantiate(_particleBurst.asset);
                  currentEffect.transform.SetParent(_particlesContainer, false);
                  _particleBurstSystem = currentEffect.GetComponent<ParticleSystem>();
              }

              // Passing true also plays any child particle systems.
              _particleBurstSystem.Play(true);
          }
    }

    public bool IsReadyToDuplicate()
    {
        return true;
    }

    public GameObject CreateVisualDuplicate()
    {
        // The copy is instantiated without a parent, so it lands at the scene root.
        return Instantiate(upgradeButton.gameObject);
    }
}
