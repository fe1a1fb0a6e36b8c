/*
 * Fills one store card from a TimeSkipCardData and shows its notification icon only while the
 * current user can afford the card's price. Setup must run before Refresh or OnCardPressed,
 * because both read the stored card data. Refresh repeats only the affordability check. A press
 * plays the menu sound and opens the confirm dialog with the same data.
 */
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TimeSkipDisplay : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI _nameText;

	[SerializeField]
	private Image _iconImage;

	[SerializeField]
	private TextMeshProUGUI _priceText;

	[SerializeField]
	private Color _nameTextColor = Color.black;

	[SerializeField]
	private Image _notificationIconImage;

	/// <summary>
	/// Set by Setup; null until then.
	/// </summary>
	private TimeSkipCardData _cardData;

	public void Setup(TimeSkipCardData cardData)
	{
		_cardData = cardData;
		_nameText.text = _cardData.displayName.GetLocalized().ToUpper();
		_nameText.color = _nameTextColor;
		_iconImage.sprite = _cardData.displaySprite;
		// The price uses plain double formatting, with no currency symbol or digit grouping.
		_priceText.text = _cardData.purchasePrice.ToString();
		// The notification icon is optional, and the affordability check is skipped when none is
		// assigned.
		if (_notificationIconImage != null)
		{
			if (UserData.current.CanAfford(cardData.purchaseCurrency, cardData.purchasePrice))
			{
				_notificationIconImage.gameObject.SetActive(value: true);
			}
			else
			{
				_notificationIconImage.gameObject.SetActive(value: false);
			}
		}
	}

	public void Refresh()
	{
		if (_notificationIconImage != null)
		{
			if (UserData.current.CanAfford(_cardData.purchaseCurrency, _cardData.purchasePrice))
			{
				_notificationIconImage.gameObject.SetActive(value: true);
			}
			else
			{
				_notificationIconImage.gameObject.SetActive(value: false);
			}
		}
	}

	public void OnCardPressed()
	{
		Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1f);
		// The dialog receives this card's data through the setup delegate.
		ScreenManager.instance.ShowDialogAsync<SmallCardDialog>("TimeSkipConfirmDialog", instantClose: true, showImmediate: false, delegate(SmallCardDialog dialog)
		{
			dialog.Setup(_cardData);
		}, 0);
	}
}
