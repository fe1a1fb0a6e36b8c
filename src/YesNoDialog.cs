/*
 * Generic two-button confirmation dialog: Initialize sets the title, body and button labels and
 * stores one callback per button. Each press invokes its callback if one was given, then closes
 * the dialog. Both callbacks are cleared when the object is destroyed.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class YesNoDialog : DialogBase
{
    [SerializeField] private TextMeshProUGUI _title;
    [SerializeField] private TextMeshProUGUI _content;

    [SerializeField] private Button _yesButton;
    [SerializeField] private TextMeshProUGUI _yesButtonText;

    [SerializeField] private Button _noButton;
    [SerializeField] private TextMeshProUGUI _noButtonText;

    private Action _yesButtonCallback;
    private Action _noButtonCallback;

    public void Initialize(string title, string content, string yesButtonText, string noButtonText, Action yesCallback, Action noCallback)
    {
        _title.text = title;
        _content.text = content;
        _yesButtonText.text = yesButtonText;
        _yesButtonCallback = yesCallback;
        _noButtonText.text = noButtonText;
        _noButtonCallback = noCallback;
        // The press handlers are attached here, so Initialize must run before the buttons are
        // used.
        _yesButton.onClick.AddListener(HandleYesButtonPress);
        _noButton.onClick.AddListener(HandleNoButtonPress);
    }

    private void OnDestroy()
    {
        _yesButtonCallback = null;
        _noButtonCallback = null;
    }

    public void HandleYesButtonPress()
    {
        if (_yesButtonCallback != null)
        {
            // The callback runs before Close, while the dialog is still open; the no button
            // follows the same order.
            _yesButtonCallback();
        }

        Close();
    }

    public void HandleNoButtonPress()
    {
        if (_noButtonCallback != null)
        {
            _noButtonCallback();
        }

        Close();
    }
}
