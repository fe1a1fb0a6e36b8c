/*
 * Configurable confirm dialog. Initialize sets the title, body, button label and optional
 * callbacks, and each button handler runs its matching callback before closing. The back button
 * takes the cancel path.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BasicDialog : DialogBase
{
    [SerializeField] TextMeshProUGUI _title;
    [SerializeField] TextMeshProUGUI _content;

    [SerializeField] Button _okButton;
    [SerializeField] TextMeshProUGUI _okButtonText;

    [SerializeField] Button _redButton;
    [SerializeField] TextMeshProUGUI _redButtonText;

    [SerializeField] Button _cancelButton;

    Action _cancelButtonCallback;
    Action _okButtonCallback;

    public void Initialize(string title, string content, string okButtonText,
        Action cancelCallback = null, Action okCallback = null,
        bool hideCancel = false, bool useRedButton = false)
    {
        _title.text = title;
        _content.text = content;
        _okButtonText.text = okButtonText;

        _cancelButtonCallback = cancelCallback;
        _okButtonCallback = okCallback;

        _cancelButton.gameObject.SetActive(!hideCancel);

        // With useRedButton, the OK button is hidden and the red button, when assigned, shows the
        // same label in its place.
        if (useRedButton)
        {
            _okButton.gameObject.SetActive(false);
            if (_redButton != null)
            {
                _redButton.gameObject.SetActive(true);
                _redButtonText.text = okButtonText;
            }
        }
        else
        {
            if (_redButton != null)
            {
                _redButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Dropping the callbacks releases whatever they capture once the dialog is destroyed.
    /// </summary>
    void OnDestroy()
    {
        _cancelButtonCallback = null;
        _okButtonCallback = null;
    }

    protected override void HandleBackButtonPressed()
    {
        HandleCancelButtonPress();
    }

    public void HandleCancelButtonPress()
    {
        if (_cancelButtonCallback != null)
        {
            // The callback runs before Close, so it still sees the dialog open; with no callback,
            // the dialog just closes.
            _cancelButtonCallback();
        }

        Close();
    }

    public void HandleOkButtonPress()
    {
        if (_okButtonCallback != null)
        {
            _okButtonCallback();
        }

        Close();
    }
}
