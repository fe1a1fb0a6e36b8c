/*
 * Shows a dialog confirming a currency purchase. The Setup overloads all end in the four-argument
 * version, which fills in the texts and image and stores the card, callback and explosion flag. On
 * close, a loot explosion for the card's currency and quantity may be spawned, and that explosion
 * receives the fulfilment callback.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using SoltaVex;
using SoltaVex.Core;
using SoltaVex.Managers;
using SoltaVex.Services;

public class PurchaseSuccessfulDialog : DialogBase, IFallbackPurchaseDialog
{
	[SerializeField] private TextMeshProUGUI _titleText = default;
	[SerializeField] private TextMeshProUGUI _contentText = default;
	[SerializeField] private TextMeshProUGUI _yesButtonText = default;
	[SerializeField] private Image _currencyImage = default;

	IStoreCurrencyCardData _cardData;
	System.Action _onPurchaseFulfilled;
	bool _showExplosion = true;
	
    public void Setup(IFallbackPurchasable purchasable, System.Action onPurchaseFulfilled)
    {
		// Delegates to the card-data overload through an "as" cast on the purchasable.
		Setup(purchasable as IStoreCurrencyCardData, onPurchaseFulfilled);
    }   
	public void Setup(IStoreCurrencyCardData cardData, System.Action onPurchaseFulfilled)
	{
		string currencyNameFromCurrency = DataManager.instance.coreConfigurationData.GetCurrencyNameFromCurrency(cardData.rewardCurrency);
		string format = DataManager.instance.uiLocalizationSettings.purchaseSuccessfulMessage.GetLocalized();
		// The localized format receives the currency name with its first letter capitalized, and
		// the explosion is on.
		Setup(cardData, string.Format(format, UppercaseFirstLetter(currencyNameFromCurrency)), onPurchaseFulfilled, true);
	}

	public void Setup(IStoreCurrencyCardData cardData, string message, System.Action onPurchaseFulfilled)
	{
		Setup(cardData, message, onPurchaseFulfilled, true);
	}

	public void Setup(IStoreCurrencyCardData cardData, string message, System.Action onPurchaseFulfilled, bool showExplosion)
	{
		_titleText.text = DataManager.instance.uiLocalizationSettings.purchaseSuccessful.GetLocalized();
		_contentText.text = message;
		if (_yesButtonText != null)
		{
			_yesButtonText.text =  (string)DataManager.instance.uiLocalizationSettings.decent.GetLocalized();
		}
		_cardData = cardData;
		_currencyImage.sprite = _cardData.displaySprite;
		_onPurchaseFulfilled = onPurchaseFulfilled;
		_showExplosion = showExplosion;
	}
	
	/// <summary>
	/// Returns an empty string for null. It capitalizes the first character and lowercases the
	/// rest, so "cASH" becomes "Cash". A single character is just uppercased, and an empty string
	/// stays empty.
	/// </summary>
	private string UppercaseFirstLetter(string word)
	{
		if (word == null)
		{
			return string.Empty;
		}

		if (word.Length > 1)
		{
			return char.ToUpper(word[0]) + word.Substring(1).ToLower();
		}

		return word.ToUpper();
	}
	
	/// <summary>
	/// _onPurchaseFulfilled is only passed to LootExplosion.Explode, so when _showExplosion is
	/// false, or the currency is not one of the three handled, this class never invokes it.
	/// </summary>
	public override void HandleCloseButtonPress()
	{
		if (_showExplosion)
		{
			// The loot spawns from the centre of the dialog's rect in world space.
			Vector3 spawnPosition = (transform as RectTransform).GetWorldRect().center;
			if (_cardData.rewardCurrency == UserData.Currency.HashCoins)
			{
				LootExplosion.Explode(LootType.hashcoins, _cardData.rewardQuantity, new LootExplosion.SpawnParameters(spawnPosition, "Products"), new LootExplosion.MentorParameters(false, string.Empty, string.Empty), new LootExplosion.OffsetParameters(true, -1), null, null, _onPurchaseFulfilled);
			}
			else if (_cardData.rewardCurrency == UserData.Currency.Cash)
			{
				LootExplosion.Explode(LootType.cash, _cardData.rewardQuantity, new LootExplosion.SpawnParameters(spawnPosition, "Products"), new LootExplosion.MentorParameters(false, string.Empty, string.Empty), new LootExplosion.OffsetParameters(true, -1), null, null, _onPurchaseFulfilled);
			}
			else if (_cardData.rewardCurrency == UserData.Currency.Liquor)
			{
				LootExplosion.Explode(LootType.liquor, _cardData.rewardQuantity, new LootExplosion.SpawnParameters(spawnPosition, "Products"), new LootExplosion.MentorParameters(false, string.Empty, string.Empty), new LootExplosion.OffsetParameters(true, -1), null, null, _onPurchaseFulfilled);
			}
		}
		// The base close runs in every case, after any explosion has been started.
		base.HandleCloseButtonPress();
	}
}
