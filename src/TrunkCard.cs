/*
 * Displays a purchasable store trunk: its price and currency, the maximum cash, liquor and card
 * rewards, art from the configuration, and a row of hinted characters or businesses. Setup stores
 * the seasonal crate and the callback and calls Refresh, which rebuilds every label and then the
 * affordability notification. A press plays the menu sound and opens the trunk confirm dialog with
 * the same crate and callback.
 */
using SoltaVex;
using System;
using UnityEngine;
using UnityEngine.UI;

public class TrunkCard : MonoBehaviour, IStoreTrunkCardDisplay
{
	[SerializeField]
	private Image _background;

	[SerializeField]
	private TMPro.TextMeshProUGUI _cardQuantityText;

	[SerializeField]
	private TMPro.TextMeshProUGUI _cashQuantityText;

	[SerializeField]
	private Image _cashIcon;

	[SerializeField]
	private TMPro.TextMeshProUGUI _liquorQuantityText;

	[SerializeField]
	private Image _liquorIcon;

	/// <summary>
	/// Hint slots filled by index in Refresh. Slot 0 is queried with hintCharacter false, and every
	/// later slot with true.
	/// </summary>
	[SerializeField]
	private UnlockableContent[] _unlockables;

	[SerializeField]
	private GameObject _unlockFrame;

	[SerializeField]
	private TMPro.TextMeshProUGUI _chanceText;

	[SerializeField]
	private TMPro.TextMeshProUGUI _cardName;

	[SerializeField]
	private Image _frameBackground;

	[SerializeField]
	private Image _trunkImage;

	[SerializeField]
	private TMPro.TextMeshProUGUI _currencyText;

	[SerializeField]
	private Image _currencyImage;

	[SerializeField]
	private Image _notificationImage;

	private SeasonData.SeasonalStoreCrateData _seasonalStoreCrateData;

	/// <summary>
	/// Callback forwarded unchanged to the confirm dialog when the card is pressed.
	/// </summary>
	private Action<CrateData> _callback;

	GameObject IStoreTrunkCardDisplay.gameObject
	{
		get
		{
			return base.gameObject;
		}
	}

	Transform IStoreTrunkCardDisplay.transform
	{
		get
		{
			return base.transform;
		}
	}

	public void Setup(SeasonData.SeasonalStoreCrateData crate, Action<CrateData> callback)
	{
		_seasonalStoreCrateData = crate;
		_callback = callback;
		Refresh();
	}

	public void Refresh()
	{
		// The cash label keeps its previous text when the crate has no maximum cash reward.
		if (_seasonalStoreCrateData.crateData.maximumCashReward != null)
		{
			// Evaluated with a null argument and false, and formatted with two decimals for the
			// "Up to" label.
			double amount = _seasonalStoreCrateData.crateData.maximumCashReward.Evaluate(null, false);
			string formattedNumber = FormattingUtilities.GetFormattedNumber(amount, true, true, 2, true);
			_cashQuantityText.text = string.Format("Up to {0}", formattedNumber);
		}
		_cashIcon.sprite = DataManager.instance.coreConfigurationData.GetAltCurrencySpriteFromCurrency(UserData.Currency.Cash);
		int numberOfRewards = _seasonalStoreCrateData.crateData.numberOfRewards;
		// This "x" count is replaced below by the GetMaxCards text.
		_cardQuantityText.text = string.Format("x{0}", numberOfRewards);
		_background.sprite = DataManager.instance.storeConfigurationData.GetTrunkPanelBackingFromTrunkType(_seasonalStoreCrateData.crateData.crateType);
		_cardName.text = _seasonalStoreCrateData.crateData.displayName;
		_frameBackground.sprite = DataManager.instance.coreConfigurationData.GetCharacterCardBackingMiniForCrateType(_seasonalStoreCrateData.crateData.crateType);
		_trunkImage.sprite = DataManager.instance.coreConfigurationData.GetChestIconForType(_seasonalStoreCrateData.crateData.chestArt, true);
		_currencyText.text = _seasonalStoreCrateData.purchasePrice.ToString();
		switch (_seasonalStoreCrateData.purchaseCurrency)
		{
		// A USD price hides the currency icon and gets a dollar prefix. For example, 4.99 is shown
		// as $4.99.
		case UserData.Currency.USD:
			_currencyImage.gameObject.SetActive(value: false);
			_currencyText.text = "$" + _currencyText.text;
			break;
		default:
			_currencyImage.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(_seasonalStoreCrateData.purchaseCurrency);
			break;
		}
		int num = 0;
		int num2 = 0;
		_liquorIcon.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.Liquor);
		num = _seasonalStoreCrateData.crateData.GetMaxLiquor();
		// Zero or negative maximum liquor is shown as a plain "0".
		if (num > 0)
		{
			_liquorQuantityText.text = string.Format("Up to {0}!", num);
		}
		else
		{
			_liquorQuantityText.text = "0";
		}
		num2 = _seasonalStoreCrateData.crateData.GetMaxCards();
		if (num2 > 0)
		{
			_cardQuantityText.text = string.Format("Up to {0}!", num2);
		}
		else
		{
			_cardQuantityText.text = "0";
		}
		int num3 = 0;
		for (int i = 0; i < _unlockables.Length; i++)
		{
			bool showNew = false;
			bool hintCharacter = i != 0;
			Sprite cardSprite;
			IProgressData hint = _seasonalStoreCrateData.GetHintCharacterOrBusiness(i, hintCharacter);
			// A locked character gets the generic unlock backing and the new marker. An unlocked
			// character gets its rarity backing and no marker.
			if (hint is CharacterData characterData)
			{
				if (!UserData.current.IsUnlocked(UpgradeableType.Character, characterData, null))
				{
					cardSprite = DataManager.instance.coreConfigurationData.characterUnlockCardBacking;
					showNew = true;
				}
				else
				{
					cardSprite = DataManager.instance.coreConfigurationData.GetCardBackingForRarity(UpgradeableType.Character, characterData.characterRarity);
				}
				_unlockables[i].Setup(characterData.defaultHeadPrefab, cardSprite, showNew);
				// Counts the filled slots to decide whether the unlock frame is shown.
				num3++;
			}
			else if (hint is BusinessData businessData)
			{
				cardSprite = DataManager.instance.coreConfigurationData.GetCardBackingForRarity(UpgradeableType.Business, businessData.businessRarity);
				_unlockables[i].Setup(businessData.smallIconSprite, cardSprite, showNew: false);
				num3++;
			}
			else
			{
				// A slot with no hint hides both of its images.
				_unlockables[i].Setup((Sprite)null, null, showNew: false);
			}
		}
		// The unlock frame and the chance text are shown only when at least one slot has a hint.
		// Both are toggled only if a frame is assigned.
		if (num3 == 0)
		{
			if (null != _unlockFrame)
			{
				_unlockFrame.SetActive(value: false);
				_chanceText.gameObject.SetActive(value: false);
			}
		}
		else if (null != _unlockFrame)
		{
			_unlockFrame.SetActive(value: true);
			_chanceText.gameObject.SetActive(value: true);
		}
		UpdateNotifications();
	}

	public void UpdateNotifications()
	{
		if (_notificationImage != null)
		{
			// Affordability is decided by the seasonal crate data for the current user.
			bool active = _seasonalStoreCrateData.CanAfford(UserData.current);
			_notificationImage.gameObject.SetActive(active);
		}
	}

	public void OnScreenEnter()
	{
		Refresh();
	}

	public bool CompareCrateData(CrateData crateData)
	{
		return _seasonalStoreCrateData != null && _seasonalStoreCrateData.crateData == crateData;
	}

	public CrateData GetCrateData()
	{
		return (_seasonalStoreCrateData != null) ? _seasonalStoreCrateData.crateData : null;
	}

	public void OnCardPressed()
	{
		Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1f);
		ScreenManager.instance.ShowDialogAsync<TrunkConfirmDialog>("TrunkConfirmDialog", instantClose: true, showImmediate: false, delegate(TrunkConfirmDialog dialog)
		{
			// The dialog receives the same crate and callback this card was set up with.
			dialog.Setup(_seasonalStoreCrateData, _callback);
		}, 0);
	}

	/// <summary>
	/// One hint slot with a head image, a card backing and an optional new marker. The two Setup
	/// overloads differ only in how the head is shown.
	/// </summary>
	[Serializable]
	private class UnlockableContent
	{
		[SerializeField]
		private Image _headSprite;

		[SerializeField]
		private Image _cardSprite;

		[SerializeField]
		private Image _newSprite;

		public void Setup(Sprite headSprite, Sprite cardSprite, bool showNew)
		{
			// Each image is hidden when its input is null, and its sprite is left as it was.
			_headSprite.gameObject.SetActive(headSprite != null);
			if (headSprite != null)
			{
				_headSprite.sprite = headSprite;
			}
			_cardSprite.gameObject.SetActive(cardSprite != null);
			if (cardSprite != null)
			{
				_cardSprite.sprite = cardSprite;
			}
			if (_newSprite != null)
			{
				_newSprite.gameObject.SetActive(showNew);
			}
		}

		public void Setup(GameObject headSprite, Sprite cardSprite, bool showNew)
		{
			_headSprite.gameObject.SetActive(headSprite != null);
			if (headSprite != null)
			{
				// For characters, the head prefab is placed under the head image's transform
				// instead of being set as a sprite.
				CostumeDisplay.AddAndScalePrefabToTransform(headSprite, _headSprite.transform, true);
			}
			_cardSprite.gameObject.SetActive(cardSprite != null);
			if (cardSprite != null)
			{
				_cardSprite.sprite = cardSprite;
			}
			if (_newSprite != null)
			{
				_newSprite.gameObject.SetActive(showNew);
			}
		}
	}
}
