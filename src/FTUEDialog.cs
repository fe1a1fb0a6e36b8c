/*
 * Shows a first-time tutorial message whose OK button stays hidden and whose overlay stays
 * non-interactive until a timer, started in Initialize, fires after buttonDelay seconds and
 * reveals them. Back presses close the dialog only after that.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SoltaVex;

public class FTUEDialog : DialogBase
{
	[SerializeField] TextMeshProUGUI _title;
	[SerializeField] TextMeshProUGUI _content;
	[SerializeField] Button _okButton;
	[SerializeField] Button _overlayButton;
	[SerializeField] TextMeshProUGUI _okButtonText;

	public void Initialize(string title, string content, string okButtonText, float buttonDelay)
	{
		_title.text = title;
		_content.text = content;
		_okButtonText.text = okButtonText;

		_okButton.gameObject.SetActive(false);
		_overlayButton.interactable = false;

		AllowBackButtonDuringPlotPoints(0.25f);

		// The trigger runs from now to now plus buttonDelay; for example, 1.5 reveals the buttons
		// 1.5 seconds later.
		var trigger = TimerService.instance.CreateTrigger(TimerService.instance.now, TimerService.instance.now.AddSeconds(buttonDelay), OnButtonTriggerComplete);
		trigger.id = "FTUE: " + title;
		
		AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);
	}

	protected override void HandleBackButtonPressed()
	{
		if(_okButton.gameObject.activeSelf)
		{
			HandleCloseButtonPress();
		}
	}

	void OnButtonTriggerComplete()
	{
		// Unity's null check is false for destroyed objects, so a trigger that fires after the
		// dialog is gone changes nothing.
		if(_okButton && _overlayButton)
		{
			_okButton.gameObject.SetActive(true);
			_overlayButton.interactable = true;
		}
	}
}
