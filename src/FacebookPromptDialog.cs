/*
 * Prompts the user to connect to Facebook: Setup fills the title and a body formatted with the
 * configured credit amount, sets up the offer display, wires the button to run the caller's
 * callback and then close, and reports the prompt through the Mentor service.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FacebookPromptDialog : DialogBase
{
    [SerializeField] private TMPro.TextMeshProUGUI _titleText;

    [SerializeField] private TMPro.TextMeshProUGUI _bodyText;

    [SerializeField]
    private Button _button;

    [SerializeField]
    private BaseFacebookConnectOffer _baseFacebookConntectOffer;

    public void Setup(Action onFacebookButtonClicked)
    {
        _titleText.text = DataManager.instance.facebookFriendsConfigurationData.facebookPromptDialogTitle.GetLocalized();
        var amount = DataManager.instance.facebookFriendsConfigurationData.connectCreditAmount;

        _bodyText.text = DataManager.instance.facebookFriendsConfigurationData.facebookPromptDialogMessage.FormatLocalized(amount);
        _baseFacebookConntectOffer.Setup();

        // A listener is added on each Setup call; a null callback is skipped and the dialog still
        // closes.
        _button.onClick.AddListener(() =>
        {
            if (onFacebookButtonClicked != null)
            {
                onFacebookButtonClicked.Invoke();
            }

            Close();
        });

        // Sent each time Setup runs, that is, each time the prompt is shown.
        SoltaVex.Services.Mentor.Mentor.Instance.SendEvent(new TPBContentModeEvent("facebookConnect_prompt"));
    }
}
