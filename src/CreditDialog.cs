/*
 * Fills a credit dialog: sets the localized title and button text and the message, then creates
 * one row per credit showing its text and icon.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CreditDialog : BaseCreditDialog
{
	[SerializeField]
	TextMeshProUGUI _title;

	[SerializeField]
	TextMeshProUGUI _okButton;

	[SerializeField]
	TextMeshProUGUI _messageDisplay;

	[SerializeField]
	Transform _creditItemContainer;

	[SerializeField]
	GameObject _creditItemPrefab;

	public override void Show(IEnumerable<Credit> credits, string message)
	{
		_title.text = UILocalizationSettings.main.creditDialogTitle.GetLocalized();
		_okButton.text = UILocalizationSettings.main.creditDialogOkButton.GetLocalized();

		_messageDisplay.text = message;

		foreach (var credit in credits)
		{
			// The item prefab must carry a CreditDialogItem component.
			var creditItem = Instantiate(_creditItemPrefab).GetComponent<CreditDialogItem>();
			creditItem.Setup(credit.GetCreditText(), credit.GetCreditIcon());
			// worldPositionStays is false, so the row keeps its prefab-local layout inside the
			// container.
			creditItem.transform.SetParent(_creditItemContainer, false);
		}
	}
}

public class CreditDialogItem : MonoBehaviour
{
	[SerializeField]
	Image _icon;

	[SerializeField]
	TextMeshProUGUI _text;

	public void Setup(string text, Sprite icon)
	{
		_icon.sprite = icon;
		_text.text = text;
	}
}
