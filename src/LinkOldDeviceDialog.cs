/*
 * Shows a link code with a countdown. Initialize sets the code and starts a coroutine that
 * rewrites the timer text once a second. When time runs out, the coroutine raises onCodeExpired.
 * Closing the dialog stops its coroutines, so no expiry callback fires after close.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;

public class LinkOldDeviceDialog : LinkDialogBase
{
	public Action onCodeExpired;

	[SerializeField]
	private TextMeshProUGUI _enterCodeLabel;

	[SerializeField]
	private TextMeshProUGUI _code;

	[SerializeField]
	private TextMeshProUGUI _codeValidityTitle;

	[SerializeField]
	private TextMeshProUGUI _codeExpiryTimer;

	[SerializeField]
	private TextMeshProUGUI _notes;

	private void Awake()
	{
		_title.text = UILocalizationSettings.main.linkDeviceDialogTitle.GetLocalized();

		_content.text = UILocalizationSettings.main.linkOldDeviceDialogContent.GetLocalized();
		_enterCodeLabel.text = UILocalizationSettings.main.linkOldDeviceDialogCodeLabel.GetLocalized();
		_code.text = string.Empty;
		_codeValidityTitle.text = UILocalizationSettings.main.linkOldDeviceDialogValidityTitle.GetLocalized();
		_codeExpiryTimer.text = string.Empty;
		_notes.text = UILocalizationSettings.main.linkOldDeviceDialogNotes.GetLocalized();
	}

	public void Initialize(string code, double expiryTimeSeconds)
	{
		_code.text = code;
		StartCoroutine(ExpiryTimeSequence(expiryTimeSeconds));
	}

	protected override void OnClosed(DialogBase dialog)
	{
		StopAllCoroutines();
		base.OnClosed(dialog);
	}

	private IEnumerator ExpiryTimeSequence(double totalSeconds)
	{
		WaitForSeconds interval = new WaitForSeconds(1.0f);

		var expiryTimeSpan = TimeSpan.FromSeconds(totalSeconds);
		var second = new TimeSpan(0, 0, 1);

		// Any fractional remainder counts as a full tick. For 2.5 the timer shows 0:02, 0:01 and
		// 0:00, one second apart, and expiry fires one second after the last update.
		while (totalSeconds > 0.0D)
		{
			// Only the Minutes and Seconds components are shown and hours are dropped, so 3700
			// seconds displays as 1 minute 40 seconds.
			_codeExpiryTimer.text = UILocalizationSettings.main.linkOldDeviceDialogExpiryTimer.FormatLocalized(expiryTimeSpan.Minutes, expiryTimeSpan.Seconds);

			expiryTimeSpan = expiryTimeSpan.Subtract(second);
			totalSeconds--;
			yield return interval;
		}

		if (onCodeExpired != null)
		{
			onCodeExpired.Invoke();
		}
	}
}
