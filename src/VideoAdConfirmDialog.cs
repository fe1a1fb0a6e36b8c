using System;
using UnityEngine;
using TMPro;

/// <summary>
/// Dialog asking the player to confirm watching a video ad for a bonus.
/// </summary>
public class VideoAdConfirmDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _titleText;

    [SerializeField]
    private TextMeshProUGUI _contentHeaderText;

    [SerializeField]
    private TextMeshProUGUI _forText;

    [SerializeField]
    private TextMeshProUGUI _okButtontext;

    //--- Callback actions ---//

    private Action _onWatchVideo;
    private Action _onClose;

    //--- Initialization ---//

    /// <summary>
    /// Initializes the dialog with given callbacks.
    /// There should be strings already filled in the UILocalizationSettings
    /// </summary>
    /// <param name="onWatchVideo"> Action to perform when the play button is pressed. </param>
    /// <param name="onClose"> Action to perform when the close button is pressed. </param>
    public void Initialize(Action onWatchVideo, Action onClose = null)
    {
        // Calling Initialize again replaces both callbacks. onClose may be left null.
        _onWatchVideo = onWatchVideo;
        _onClose = onClose;

        // The title template receives the cash currency name as argument {0}.
        string strTemplate = UILocalizationSettings.main.videoAdConfirmDialogTitle.GetLocalized();
        string cashName = DataManager.instance.coreConfigurationData.GetCurrencyNameFromCurrency(UserData.Currency.Cash);
        _titleText.text = string.Format(strTemplate, cashName);

        _contentHeaderText.text = UILocalizationSettings.main.videoAdConfirmDialogContentHeading.GetLocalized();
        _forText.text = UILocalizationSettings.main.videoAdConfirmDialogFor.GetLocalized();
        _okButtontext.text = UILocalizationSettings.main.videoAdConfirmDialogOKButton.GetLocalized();
    }

    //--- Event Handlers ---//

    /// <summary>
    /// Handle the close button being pressed.
    /// </summary>
    public override void HandleCloseButtonPress()
    {
        // The close callback runs before the base close handling, so it sees the dialog still
        // open.
        if (_onClose != null)
        {
            _onClose();
        }

        base.HandleCloseButtonPress();
    }

    /// <summary>
    /// Handle the watch button being pressed.
    /// </summary>
    public void HandleWatchButtonPressed()
    {
        if (_onWatchVideo != null)
        {
            _onWatchVideo();
        }

        // The watch callback runs first and the dialog closes afterwards. Neither step depends on
        // the callback being set.
        Close();
    }
}
