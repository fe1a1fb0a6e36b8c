/*
 * Shows what it costs to upgrade a character or costume right away when the player is short on
 * cards or liquor, and buys that shortfall with hashcoins. Setup must run first. It compares the
 * upgrade costs with the player's stock, shows a counter only for each short resource, and turns
 * the shortfall into one hashcoin price kept in fields. HandlePurchaseButtonPressed reads those
 * fields. If the player has enough hashcoins, it charges them, grants the missing cards and
 * liquor, and upgrades the item. Otherwise it opens the hashcoin upsell dialog. The dialog closes
 * in either case.
 */
#region Using Directives

using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;



#endregion



public class BuyCharacterUpgradeDialog : DialogBase {
	#region Properties

	public Button purchaseButton { get { return _purchaseButton; } }

    [SerializeField]
	private Button _purchaseButton;
	[SerializeField]
	private TextMeshProUGUI _priceText;
	[SerializeField]
	private TextMeshProUGUI _noButtonText;
	[SerializeField]
	private TextMeshProUGUI _titleText;
	[SerializeField]
	private TextMeshProUGUI _currentLevel;
	[SerializeField]
	private TextMeshProUGUI _nextLevel;
	[SerializeField]
	private Image _characterIcon;

	[Header("Missing Requirement Info")]
	[SerializeField]
	private TextMeshProUGUI _missingText;

	[Header("Requirement UI")]
	[SerializeField]
	private GameObject _cardsContainer;
	[SerializeField]
	private TextMeshProUGUI _cardsRequiredText;
	[SerializeField]
	private GameObject _liquorContainer;
	[SerializeField]
	private TextMeshProUGUI _liquorRequiredText;
	[SerializeField]
	private Image _liquorImage;

	[SerializeField]
	private GameObject _requirementsLayout;

	/// <summary>
	/// Set by Setup and read by the purchase handler. The three fields below hold the shortfall and
	/// the price that Setup computed for this upgradeable.
	/// </summary>
	private IUpgradeable _upgradeable;
	private int _requiredCards;
	private double _requiredLiquor;
	private double _hashcoinPrice;

	#endregion

	public void Setup(IUpgradeable upgradeable) {
		_upgradeable = upgradeable;
		_currentLevel.text = string.Format("Lvl {0}", _upgradeable.GetUpgradeLevel());
		_nextLevel.text = string.Format("Lvl {0}", _upgradeable.GetUpgradeLevel() + 1);

		_noButtonText.text = DataManager.instance.uiLocalizationSettings.renovationPurchaseNoWay.GetLocalized();
        _missingText.text = DataManager.instance.uiLocalizationSettings.renovationPurchaseMissing.GetLocalized();

        // A character shows its default head prefab scaled into the icon. A costume uses the
        // shared large costume icon sprite. Any other upgradeable leaves the icon unchanged.
        if (_upgradeable is Character) {
			CostumeDisplay.AddAndScalePrefabToTransform((_upgradeable.GetDataAsset() as CharacterData).defaultHeadPrefab, _characterIcon.transform, new Vector2(0.9f, 0.9f), true);
		} else if (_upgradeable is Costume) {
			_characterIcon.sprite = DataManager.instance.coreConfigurationData.costumeIconLarge.asset;
		}

		int availableCards = UserData.current.cards.GetCardAmount(_upgradeable.GetDataAsset().GetLegacyCardType());
		double availableLiquor = UserData.current.liquors;
		UpgradeCosts requiredUpgradeCosts = _upgradeable.GetUpgradeCosts();

		// This is the shortfall, not the total cost. With 10 cards required and 7 owned it is 3.
		// With 12 owned it is -2, which is clamped to 0 just below.
		_requiredCards = requiredUpgradeCosts.cards - availableCards;
		if (_requiredCards <= 0) {
			_requiredCards = 0;
			_cardsContainer.gameObject.SetActive(false);
		}

		// The liquor shortfall is worked out the same way as cards, but as a double, so it can
		// keep a fraction.
		_requiredLiquor = requiredUpgradeCosts.liquor - availableLiquor;
		if (_requiredLiquor <= 0) {
			_requiredLiquor = 0;
			_liquorContainer.gameObject.SetActive(false);
		}
		
		// A container is shown only when its shortfall is positive. With the hiding above, each
		// Setup sets both containers' visibility from scratch, whatever an earlier call left.
		if (_requiredCards > 0) {
			_cardsContainer.gameObject.SetActive(true);
			_cardsRequiredText.text = string.Format("{0}", _requiredCards);
		}

		if (_requiredLiquor > 0) {
			_liquorContainer.gameObject.SetActive(true);
			// {0:0} rounds the fractional liquor shortfall for display only; the stored value
			// keeps its fraction.
			_liquorRequiredText.text = string.Format("{0:0}", _requiredLiquor);
			_liquorImage.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.Liquor);
		}
		
		// These rebuilds run after the containers are toggled and their texts changed, with the
		// inner containers before the outer layout. The requirement row is then sized to the
		// counters now shown.
		LayoutRebuilder.ForceRebuildLayoutImmediate(_liquorContainer.transform as RectTransform);
		LayoutRebuilder.ForceRebuildLayoutImmediate(_cardsContainer.transform as RectTransform);
		LayoutRebuilder.ForceRebuildLayoutImmediate(_requirementsLayout.transform as RectTransform);

		// Missing cards are priced by the configuration data, per item kind and per rarity. The
		// cost stays 0 for an upgradeable that is neither Character nor Costume, or for a rarity
		// without a case.
		double cardHashcoinCost = 0;
		if (_upgradeable is Character) {
			switch (_upgradeable.GetRarity()) {
				case ItemRarity.Common:
					cardHashcoinCost = DataManager.instance.coreConfigurationData.GetMissingCommonCharacterCardHashcoinCost(_requiredCards);
					break;
				case ItemRarity.Rare:
					cardHashcoinCost = DataManager.instance.coreConfigurationData.GetMissingRareCharacterCardHashcoinCost(_requiredCards);
					break;
				case ItemRarity.Epic:
					cardHashcoinCost = DataManager.instance.coreConfigurationData.GetMissingEpicCharacterCardHashcoinCost(_requiredCards);
					break;
				case ItemRarity.Legendary:
					cardHashcoinCost = DataManager.instance.coreConfigurationData.GetMissingLegendaryCharacterCardHashcoinCost(_requiredCards);
					break;
			}
		} else if (_upgradeable is Costume) {
			switch (_upgradeable.GetRarity()) {
				case ItemRarity.Common:
					cardHashcoinCost = DataManager.instance.coreConfigurationData.GetMissingCommonCostumeCardHashcoinCost(_requiredCards);
					break;
				case ItemRarity.Rare:
					cardHashcoinCost = DataManager.instance.coreConfigurationData.GetMissingRareCostumeCardHashcoinCost(_requiredCards);
					break;
				case ItemRarity.Epic:
					cardHashcoinCost = DataManager.instance.coreConfigurationData.GetMissingEpicCostumeCardHashcoinCost(_requiredCards);
					break;
				case ItemRarity.Legendary:
					cardHashcoinCost = DataManager.instance.coreConfigurationData.GetMissingLegendaryCostumeCardHashcoinCost(_requiredCards);
					break;
			}
		}

		// This is called even when no liquor is missing, in which case it is passed 0.
		double liquorHashcoinCost = DataManager.instance.coreConfigurationData.GetMissingLiquorHashcoinCost(_requiredLiquor);

		// Example: 3 missing cards priced at 30 plus liquor priced at 12.4 gives 42.4, shown as
		// 42.
		_hashcoinPrice = cardHashcoinCost + liquorHashcoinCost;
		_priceText.text = string.Format("{0:0}", _hashcoinPrice);
	}

	public void HandlePurchaseButtonPressed() {
		AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset, 1.0f);

		// Both sides are cast to int, so only whole parts are compared. With 42 hashcoins, a price
		// of 42.4 passes, yet the full 42.4 is passed to RemoveCurrency below.
		if ((int)UserData.current.hashCoins >= (int)_hashcoinPrice) {
			if (_upgradeable is Character) {
				CharacterData characterData = _upgradeable.GetDataAsset() as CharacterData;

				// Hashcoins are charged first. Then the shortfall in cards and liquor is granted,
				// so the player holds the amounts Setup compared against before Upgrade is called.
				// Each record is tagged with the level being reached.
				UserData.current.RemoveCurrency(UserData.Currency.HashCoins, 
					_hashcoinPrice, 
					true,
					"Upgrade Character",
					string.Empty,
					"character",
					string.Empty,
					characterData.name,
                    string.Empty,
                    0,
                    _upgradeable.GetUpgradeLevel() + 1,
					UserData.Content.None);

				UserData.current.cards.AddCards(_upgradeable.GetDataAsset(), 
					_requiredCards,
					true,
					"Upgrade Character",
					string.Empty,
					"character",
					characterData.name,
                    _upgradeable.GetUpgradeLevel() + 1,
					UserData.current.contentMode);

				UserData.current.AddCurrency(UserData.Currency.Liquor, 
					_requiredLiquor,
					true,
					"Upgrade Character",
					string.Empty,
					"character",
					string.Empty,
					characterData.name,
                    string.Empty,
                    0,
                    _upgradeable.GetUpgradeLevel() + 1,
					UserData.current.contentMode);

				_upgradeable.Upgrade(false);

				// Only the character branch starts the reveal sequence. A costume upgrade ends
				// with the dialog closing.
				ScreenManager.instance.StartCharacterRevealSequence(characterData);
			} else if (_upgradeable is Costume) {
				CostumeData costumeData = _upgradeable.GetDataAsset() as CostumeData;

				UserData.current.RemoveCurrency(UserData.Currency.HashCoins, 
					_hashcoinPrice,
					true,
					"Upgrade Costume",
					string.Empty,
					"costume",
					string.Empty,
					costumeData.name,
                    string.Empty,
                    0,
                    _upgradeable.GetUpgradeLevel() + 1,
					UserData.Content.None);

				UserData.current.cards.AddCards(_upgradeable.GetDataAsset(), 
					_requiredCards,
					true,
					"Upgrade Costume",
					string.Empty,
					"costume",
					costumeData.name,
                    _upgradeable.GetUpgradeLevel() + 1,
					UserData.current.contentMode);

				UserData.current.AddCurrency(UserData.Currency.Liquor, 
					_requiredLiquor,
					true,
					"Upgrade Costume",
					string.Empty,
					"costume",
					string.Empty,
					costumeData.name,
                    string.Empty,
                    0,
                    _upgradeable.GetUpgradeLevel() + 1,
					UserData.current.contentMode);

				_upgradeable.Upgrade(false);
			}
		} else {
			// With too few hashcoins, nothing is charged or granted. The upsell dialog has Setup
			// called on it once it is shown.
			ScreenManager.instance.ShowDialogAsync<HashcoinUpsellDialog>("HashcoinUpsellDialog", true, false, dialog => {
				dialog.Setup();
			});
		}

		// The dialog closes after either branch, including when the upsell dialog has just been
		// opened.
		Close();
	}
}
