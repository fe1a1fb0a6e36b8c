/*
 * Fills the credits dialog with localized text in Setup and, when it closes, reopens the settings
 * dialog, which is set up in the async callback once it has loaded.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GameCreditsDialog : DialogBase 
{
	[SerializeField] TextMeshProUGUI _title;
	[SerializeField] TextMeshProUGUI _developer;
	[SerializeField] TextMeshProUGUI _audio;
	[SerializeField] TextMeshProUGUI _writing;
	[SerializeField] TextMeshProUGUI _fontTitle;
	[SerializeField] TextMeshProUGUI _fontContent;

	public void Setup()
	{
		_title.text = UILocalizationSettings.main.creditsDialogTitle.GetLocalized();
		_developer.text = UILocalizationSettings.main.creditsDialogDeveloper.GetLocalized();
		_audio.text = UILocalizationSettings.main.creditsDialogAudio.GetLocalized();
		_writing.text = UILocalizationSettings.main.creditsDialogWriting.GetLocalized();
		_fontTitle.text = UILocalizationSettings.main.creditsDialogFontTitle.GetLocalized();
		_fontContent.text = UILocalizationSettings.main.creditsDialogFontContent.GetLocalized();
	}

	protected override void OnClosed(DialogBase dialog)
	{
		// Base close handling runs first, then settings is shown again, so closing the credits
		// returns to it.
		base.OnClosed(dialog);
		ScreenManager.instance.ShowDialogAsync<SettingsDialog>("SettingsDialog", true, false, (settingsDialog) => 
		{
			settingsDialog.Setup();
		});
	}

	public void HandleFontInfoButtonPressed()
	{
		// Opens the font's license page in whatever external handler the platform chooses.
		Application.OpenURL("https://www.fontsquirrel.com/license/league-spartan");
	}
}
