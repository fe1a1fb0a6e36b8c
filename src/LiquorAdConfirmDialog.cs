/*
 * Asks whether to watch a video ad for Liquor currency. Initialize stores three callbacks, of
 * which onClose is optional, and fills in the title, a random message, the currency icon and the
 * reward amount. Watch and cancel run their callback and then Close; the close button runs
 * _onClose before the base close handling.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class LiquorAdConfirmDialog : DialogBase 
{
	#region Parameters
	[SerializeField] TextMeshProUGUI _titleText;

	[SerializeField] TextMeshProUGUI _messageText;
	[SerializeField] TextMeshProUGUI _watchToGetVideoText;
	[SerializeField] TextMeshProUGUI _watchButtonText;
	[SerializeField] TextMeshProUGUI _cancelButtonText;
	[SerializeField] TextMeshProUGUI _liquorAmountText;
	[SerializeField] Image _liquorIcon;

	Action _onWatchVideo;
	Action _onDeclineVideo;
	Action _onClose;
	#endregion Parameters

	#region API

	public void Initialize(Action onWatchVideo, Action onDeclineVideo, Action onClose = null)
	{
		_onWatchVideo = onWatchVideo;
		_onDeclineVideo = onDeclineVideo;
		_onClose = onClose;

		var liquorCurrencyName = DataManager.instance.coreConfigurationData.GetCurrencyNameFromCurrency(UserData.Currency.Liquor);
		_titleText.text = DataManager.instance.uiLocalizationSettings.liquorVideoAdsDialogTitle.FormatLocalized(liquorCurrencyName);

		// The random template receives the currency name in lower case as its first argument.
		_messageText.text = string.Format(DataManager.instance.uiLocalizationSettings.GetRandomLiquorDialog(), liquorCurrencyName.ToLower());
		_watchToGetVideoText.text = DataManager.instance.uiLocalizationSettings.liquorVideoAdsWatchVideo.GetLocalized();
		_watchButtonText.text = DataManager.instance.uiLocalizationSettings.liquorVideoAdsWatchNow.GetLocalized();
		_cancelButtonText.text = DataManager.instance.uiLocalizationSettings.liquorVideoAdsCancel.GetLocalized();

		_liquorIcon.sprite = DataManager.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(UserData.Currency.Liquor);
		var liquorReward = (double)DataManager.instance.adMediationConfigurationData.liquorVideoAdReward;
		// F0 prints no decimals and rounds: a reward of 25 gives "x25" and 2.6 gives "x3".
		_liquorAmountText.text = string.Format("x{0:F0}", liquorReward);
	}

	public override void HandleCloseButtonPress()
	{
		// _onClose is run here; the watch and cancel handlers call Close directly instead of this
		// method.
		if(_onClose != null)
		{
			_onClose();
		}

		base.HandleCloseButtonPress();
	}

	#region Callback
	public void HandleWatchButtonPressed()
	{
		// The callback runs before Close, while this dialog is still open.
		if(_onWatchVideo != null)
		{
			_onWatchVideo();
		}

		Close();
	}

	public void HandleCancelButtonPressed()
	{
		if(_onDeclineVideo != null)
		{
			_onDeclineVideo();
		}

		Close();
	}
	#endregion Callback
	#endregion API
}
