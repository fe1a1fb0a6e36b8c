/*
 * Fills the expired-code dialog's title, body and OK button label with localized strings from the
 * shared settings when the component wakes.
 */
using UnityEngine;
using UnityEngine.UI;

public class LinkCodeExpiredDialog : LinkDialogBase
{
	[SerializeField]
	private Text _okButtonText;

	private void Awake()
	{
		_title.text = UILocalizationSettings.main.linkDeviceDialogTitle.GetLocalized();
		_content.text = UILocalizationSettings.main.linkCodeExpiredDialogContent.GetLocalized();
		_okButtonText.text = UILocalizationSettings.main.okButton.GetLocalized();
	}
}
