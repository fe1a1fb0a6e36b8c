/*
 * Fills an info popup about the Facebook friends liquor bonus with a title, description, icon and
 * conversion rate. The currency name and icon depend on whether the player is in permanent content
 * or a time-limited event. Each text or image field is optional and is skipped when it is
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FacebookLiquorBonusDialog : DialogBase
{
	[SerializeField]
	private Button _closeButton;

	[SerializeField]
	private TextMeshProUGUI _titleText;

	[SerializeField]
	private TextMeshProUGUI _descriptionText;
	
	[SerializeField]
	private Image _liquorIcon;

	[SerializeField]
	private TextMeshProUGUI _conversionRateText;

	/// <summary>
	/// Called after the dialog is shown, as FacebookLiquorBonusDisplay does in its load callback.
	/// It also registers the close button listener that OnDestroy removes.
	/// </summary>
	public void Setup()
	{
		// Permanent content uses the main liquor name; any other mode asks the event data for the
		// alternative currency name.
		string currencyText = string.Empty;

		if (UserData.current.contentMode == UserData.Content.Permanent)
		{
			currencyText = DataManager.instance.uiLocalizationSettings.currencyLiquors;
		}
		else
		{
			currencyText = DataManager.instance.eventData.GetLocalizaedAltCurrencyName(UserData.Currency.Liquor);
		}

		if (_closeButton != null)
		{
			_closeButton.onClick.AddListener(HandleCloseButtonPress);
		}

		if (_titleText != null)
        {
			_titleText.text = string.Format(DataManager.instance.facebookFriendsConfigurationData.liquorBonusInfoTitle, currencyText);
        }

        if (_conversionRateText != null)
        {
            _conversionRateText.text = " = " + DataManager.instance.facebookFriendsConfigurationData.liquorConversionRate.ToString();
        }

        if (_liquorIcon != null)
        {
            var altCurrency = DataManager.instance.eventData.GetAlternativeCurrency(UserData.Currency.Liquor);
            // The main sprite is used in permanent mode or when no alternative currency exists.
            // The alternative sprite is used only in a time-limited event; any other mode leaves
            // the icon's sprite unchanged.
            if(UserData.current.contentMode == UserData.Content.Permanent || altCurrency == null)
            {
                _liquorIcon.sprite = DataManager.instance.facebookFriendsConfigurationData.mainGameLiquorSprite;
            }
            else
            {
                if(UserData.current.contentMode == UserData.Content.TimeLimitedEvent)
                {
                    _liquorIcon.sprite = altCurrency.currencySprite;
                }
            }
        }

        if (_descriptionText != null)
        {
            int maxFriendCount = DataManager.instance.facebookFriendsConfigurationData.maxFriendCount;

            // The description is written only in permanent or time-limited event mode. Both
            // formats get the max friend count as {0} and the currency name as {1}.
            if (UserData.current.contentMode == UserData.Content.Permanent)
            {        
				_descriptionText.text = string.Format(DataManager.instance.facebookFriendsConfigurationData.liquorBonusInfoDescription, maxFriendCount, currencyText);
            }
			else if( UserData.current.contentMode == UserData.Content.TimeLimitedEvent) 
			{
				_descriptionText.text = string.Format(DataManager.instance.facebookFriendsConfigurationData.liquorBonusEventInfoDescription, maxFriendCount, currencyText);
			}
        }

	}

    private void OnDestroy()
    {
        if (_closeButton != null)
        {
            _closeButton.onClick.RemoveListener(HandleCloseButtonPress);
        }
    }
}
