using UnityEngine;
using UnityEngine.UI;

public class ContentSpecificEnabler : MonoBehaviour 
{
	/// <summary>
	/// UpdateState compares this enum with UserData.Content by name, as their numbers differ (that
	/// enum starts with None). All (-1) is checked before the comparison.
	/// </summary>
	private enum AllowedContentType 
	{
		All=-1,
		Permanent,
		TimeLimitedEvent,
	};
	private enum ContentObjectType 
	{
		None=-1,
		CardCorners,
		CashIcon,
		CashAltIcon,
		CashCrateIcon,
		CashPromoIcon,
		LiquorIcon,
		LiquorAltIcon,
		LiquorCrateIcon,
		LiquorPromoIcon,
		HashCoinsIcon,
		HashCoinsAltIcon,
		HashCoinsCrateIcon,
		HashCoinsPromoIcon,
		RarityBacking
	}

	[Header ("If set, turns off image instead of game object"),SerializeField]
	private Image _image;
	
    [SerializeField]
	private AllowedContentType _allowedContent = ContentSpecificEnabler.AllowedContentType.All;

    [SerializeField]
	private ContentObjectType _objectType = ContentObjectType.None;

	private UserData.Content _displayContext = UserData.Content.None;
	/// <summary>
	/// None means follow the user's current content mode. Any other value pins the display context.
	/// </summary>
	private UserData.Content _explicitDisplayContext = UserData.Content.None;

	protected void OnDestroy()
	{
		UserData.current.onContentChanged -= onContentChanged;
	}

	protected void OnDisable()
	{
		// Unsubscribing both here and in OnDestroy is harmless, because removing a handler that is
		// not attached leaves a C# event unchanged. An object that UpdateState turned off keeps
		// its handler, so the allowed content turns it on again.
		if (gameObject.activeSelf)
			UserData.current.onContentChanged -= onContentChanged;
	}

	/// <summary>
	/// Subscribing and refreshing on enable catches any content change missed while disabled.
	/// </summary>
	protected void OnEnable()
	{
		// subscribing to our content change event (once, as a handler kept while off stays attached):
		UserData.current.onContentChanged -= onContentChanged;
		UserData.current.onContentChanged += onContentChanged;

		// displaying/hiding our content based on the current game mode:
		UpdateState();
	}

	/// <summary>
	/// Pins the context this object displays for, overriding the user's mode. Passing None makes it
	/// follow the user's mode again.
	/// </summary>
	public void SetContextAndUpdateState(UserData.Content contentMode)
	{
		_explicitDisplayContext = contentMode;
		UpdateState();
	}

	// complete call when our content changes (from permanent to event or visa versa):
	private void onContentChanged(UserData.Content newContent, UserData.Content oldContent)
	{
		// update our display threshold based upon the part of the game we are in
		UpdateState();
	}

	public void UpdateState()
	{
		if (_explicitDisplayContext == UserData.Content.None)
		{
			_displayContext = UserData.current.contentMode;
		}
		else
		{
			_displayContext = _explicitDisplayContext;
		}

		if (UserData.current != null)
		{
			if(_allowedContent == AllowedContentType.All  || _allowedContent.ToString() == _displayContext.ToString())
            {
				// With an image set and no children, only the Image is toggled and the GameObject
				// stays active. Otherwise the whole GameObject is toggled.
				if(_image != null && transform.childCount == 0)
				{
					_image.enabled = true;
				}
				else
				{
					gameObject.SetActive(true);
				}
				
				// Sprites are only replaced in event context. This method never puts back a
				// previous sprite.
				if(_displayContext == UserData.Content.TimeLimitedEvent)
				{
					Image thisImage = GetComponent<Image>();
					switch(_objectType)
					{
						case ContentObjectType.CardCorners:
							// A missing theme sprite leaves the current sprite in place.
							if(thisImage != null && DataManager.instance.eventData.themeSettings.cardCorners != null)
							{
								thisImage.sprite = DataManager.instance.eventData.themeSettings.cardCorners;
							}
							break;
						case ContentObjectType.CashIcon:
							SetCurrencyIcon(thisImage, DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency, UserData.Currency.Cash);
							break;
						case ContentObjectType.CashAltIcon:
							SetCurrencyIcon(thisImage, DataManager.instance.coreConfigurationData.GetAltCurrencySpriteFromCurrency, UserData.Currency.Cash);
							break;
						case ContentObjectType.CashCrateIcon:
							SetCurrencyIcon(thisImage, DataManager.instance.eventData.themeSettings.GetCrateCurrencySpriteFromCurrency, UserData.Currency.Cash);
							break;
						case ContentObjectType.CashPromoIcon:
							SetCurrencyIcon(thisImage, DataManager.instance.eventData.themeSettings.GetPromoCurrencySpriteFromCurrency, UserData.Currency.Cash);
							break;
						case ContentObjectType.LiquorIcon:
							SetCurrencyIcon(thisImage, DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency, UserData.Currency.Liquor);
							break;
						case ContentObjectType.LiquorAltIcon:
							SetCurrencyIcon(thisImage, DataManager.instance.coreConfigurationData.GetAltCurrencySpriteFromCurrency, UserData.Currency.Liquor);
							break;
						case ContentObjectType.LiquorCrateIcon:
							SetCurrencyIcon(thisImage, DataManager.instance.eventData.themeSettings.GetCrateCurrencySpriteFromCurrency, UserData.Currency.Liquor);
							break;
						case ContentObjectType.LiquorPromoIcon:
							SetCurrencyIcon(thisImage, DataManager.instance.eventData.themeSettings.GetPromoCurrencySpriteFromCurrency, UserData.Currency.Liquor);
							break;
						case ContentObjectType.HashCoinsIcon:
							SetCurrencyIcon(thisImage, DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency, UserData.Currency.HashCoins);
							break;
						case ContentObjectType.HashCoinsAltIcon:
							SetCurrencyIcon(thisImage, DataManager.instance.coreConfigurationData.GetAltCurrencySpriteFromCurrency, UserData.Currency.HashCoins);
							break;
						case ContentObjectType.HashCoinsCrateIcon:
							SetCurrencyIcon(thisImage, DataManager.instance.eventData.themeSettings.GetCrateCurrencySpriteFromCurrency, UserData.Currency.HashCoins);
							break;
						case ContentObjectType.HashCoinsPromoIcon:
							SetCurrencyIcon(thisImage, DataManager.instance.eventData.themeSettings.GetPromoCurrencySpriteFromCurrency, UserData.Currency.HashCoins);
							break;
						case ContentObjectType.RarityBacking:
							if(thisImage != null && DataManager.instance.eventData.themeSettings.rarityBacking != null)
							{
								thisImage.sprite = DataManager.instance.eventData.themeSettings.rarityBacking;
							}
							break;
					}
				}

            }
            else
            {	
				if(_image != null && transform.childCount == 0)
				{
					_image.enabled = false;
				}
				else
				{
					// OnDisable keeps the handler, so a later content change can reactivate this
					// object.
					gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Matches the core and theme sprite lookups passed in above, so one helper serves both.
	/// </summary>
	private delegate Sprite GetCurrencyIconMethod(UserData.Currency currency);
	private void SetCurrencyIcon(Image image, GetCurrencyIconMethod getCurrencyIconMethod, UserData.Currency currency)
	{
		// A null image, or a null sprite from the lookup, leaves the current sprite unchanged.
		if(image != null)
		{
			Sprite currencyImage = getCurrencyIconMethod(currency);
			if(currencyImage != null)
			{
				image.sprite = currencyImage;
			}
		}
	}
}
