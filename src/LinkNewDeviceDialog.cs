/*
 * Collects a link code from the user. Each edit is reduced to lowercase letters and written back
 * to the field. The link button is enabled only while the sync service accepts the code, and
 * pressing it passes the text to onCodeSubmitted.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LinkNewDeviceDialog : LinkDialogBase
{
	public Action<string> onCodeSubmitted;

	[SerializeField]
	private TextMeshProUGUI _inputPromptText;

	[SerializeField]
	private Text _inputPlaceholderText;

	[SerializeField]
	private InputField _input;

	[SerializeField]
	private Button _linkButton;

	private void Awake()
	{
		_title.text = UILocalizationSettings.main.linkDeviceDialogTitle.GetLocalized();

		if (_content != null)
		{
			_content.text = string.Empty;
		}

		_inputPromptText.text = UILocalizationSettings.main.linkNewDeviceDialogInputPrompt.GetLocalized();
		ResetInputField();
	}

	public void ResetInputField()
	{
		_input.text = string.Empty;
		_inputPlaceholderText.text = UILocalizationSettings.main.linkNewDeviceDialogInputPlaceholder.GetLocalized();
		_linkButton.interactable = false;
	}

	public void HandleInputChanged(string value)
	{
		string parsedValue = string.Empty;
		// Lowercasing runs before the letter filter, so typing "Ab-3c" leaves "abc" in the field
		// because the digit and dash are dropped.
		value = value.ToLower();

		for (int i = 0; i < value.Length; i++)
		{
			if (char.IsLetter(value[i]))
			{
				parsedValue += value[i];
			}
		}

		_input.text = parsedValue;
		_linkButton.interactable = PlatformSyncService.CheckLinkCodeValidity(parsedValue);
	}

	public void HandleLinkButtonPressed()
	{
		// The button is disabled before the callback runs, so a second press cannot resubmit. It
		// stays off until the input changes or ResetInputField runs.
		_linkButton.interactable = false;
		if (onCodeSubmitted != null)
		{
			onCodeSubmitted.Invoke(_input.text);
		}
	}
}
