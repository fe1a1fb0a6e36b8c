/*
 * Widget that shows the friends liquor bonus amount, a title and the currency icon, and opens the
 * bonus info dialog from its info button. With _refreshOnEnable set, it reloads all of these from
 * configuration each time it is enabled. Otherwise the owner supplies the amount through
 * SetAmount, as the friends dialog does.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class FacebookLiquorBonusDisplay : MonoBehaviour
{
    private enum LayoutType
    {
        Small,
        Large
    }

    [SerializeField, Tooltip("Small uses Liquor Bonus Title in Title Text Field, Large uses Liquor Bonus Description in Title Text Field")]
    private LayoutType _layoutType;

	[SerializeField]
	private TextMeshProUGUI _amountText;

	[SerializeField]
	private TextMeshProUGUI _titleText;

	[SerializeField]
	private Button _infoButton;

	[SerializeField]
	private bool _refreshOnEnable;

	[SerializeField]
	private Image _liquorIcon;

	/// <summary>
	/// The info button listener is added here and removed in OnDisable, so it is registered once
	/// per enable cycle even when refresh is off.
	/// </summary>
	private void OnEnable()
	{
		if (_refreshOnEnable)
		{
			int liquorBonusAmount = DataManager.instance.facebookFriendsConfigurationData.liquorBonus;
			SetAmount(liquorBonusAmount);

			var altCurrency = DataManager.instance.eventData.GetAlternativeCurrency(UserData.Currency.Liquor);
            // Same icon rule as the bonus dialog: the main sprite in permanent mode or without an
            // alternative currency, and the event sprite only in a time-limited event.
            if (UserData.current.contentMode == UserData.Content.Permanent || altCurrency == null)
            {
                _liquorIcon.sprite = DataManager.instance.facebookFriendsConfigurationData.mainGameLiquorSprite;
            }
            else
            {
                if (UserData.current.contentMode == UserData.Content.TimeLimitedEvent)
                {
                    _liquorIcon.sprite = altCurrency.currencySprite;
                }
            }

            string titleText = string.Empty;

            switch (_layoutType)
            {
                case LayoutType.Large:
			        titleText = DataManager.instance.facebookFriendsConfigurationData.liquorBonusDescription;
                    break;
                // Small and any unlisted layout value both fall back to the short bonus title.
                case LayoutType.Small:
                default:
			        titleText = DataManager.instance.facebookFriendsConfigurationData.liquorBonusTitle;
                    break;
            }

			SetTitle(titleText);
        }
        _infoButton.onClick.AddListener(HandleInfoButtonClicked);

    }

    private void OnDisable()
    {
        _infoButton.onClick.RemoveListener(HandleInfoButtonClicked);
    }

	private void HandleInfoButtonClicked()
	{
		ScreenManager.instance.ShowDialogAsync<FacebookLiquorBonusDialog>("FacebookLiquorBonusDialog", true, false, delegate (FacebookLiquorBonusDialog dialog)
		{
			dialog.Setup();
		});
	}

	private void SetTitle(string title)
	{
		if (_titleText != null)
		{
			_titleText.text = title;
		}
	}

	/// <summary>
	/// The amount fills {0} of the configured bonus format.
	/// </summary>
	public void SetAmount(int amount)
	{
		_amountText.text = string.Format(DataManager.instance.facebookFriendsConfigurationData.liquorBonusFormat, amount);
	}
}
