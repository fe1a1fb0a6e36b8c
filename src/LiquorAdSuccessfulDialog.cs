/*
 * Shows the Liquor video-ad reward, using the same title, icon and amount formatting as the
 * confirm dialog but with no callbacks; Initialize is its only setup.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LiquorAdSuccessfulDialog : DialogBase 
{
	#region Parameters
	[SerializeField] TextMeshProUGUI _titleText;

	[SerializeField] TextMeshProUGUI _messageText;
	[SerializeField] TextMeshProUGUI _heresSomeLiquorText;
	[SerializeField] TextMeshProUGUI _okButtonText;
	[SerializeField] TextMeshProUGUI _liquorAmountText;
	[SerializeField] Image _liquorIcon;
	#endregion Parameters

	#region API

	public void Initialize()
	{
		var liquorCurrencyName = DataManager.instance.coreConfigurationData.GetCurrencyNameFromCurrency(UserData.Currency.Liquor);
		_titleText.text = DataManager.instance.uiLocalizationSettings.liquorVideoAdsDialogTitle.FormatLocalized(liquorCurrencyName);

		// The message is a random awarded line used as is, with no currency name inserted, unlike
		// the line below.
		_messageText.text = DataManager.instance.uiLocalizationSettings.GetRandomAwardedLiquorDialog();
		_heresSomeLiquorText.text = DataManager.instance.uiLocalizationSettings.liquorVideoAdsHeresLiquor.FormatLocalized(liquorCurrencyName);
		_okButtonText.text = DataManager.instance.uiLocalizationSettings.decent.GetLocalized();

		_liquorIcon.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.Liquor);
		var liquorReward = (double)DataManager.instance.adMediationConfigurationData.liquorVideoAdReward;
		// The amount comes from the ad-mediation configuration and prints with no decimals; for
		// example, 40 shows as "x40".
		_liquorAmountText.text = string.Format("x{0:F0}", liquorReward);
	}
	#endregion API
}
