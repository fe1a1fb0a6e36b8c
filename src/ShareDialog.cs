/*
 * Dialog that shows a captured screenshot with the configured title and message and localized
 * button labels. Its share button hands off to ShareService's native share and then closes the
 * dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class ShareDialog : DialogBase
{
    #region Serialized Fields
    [SerializeField]
    TextMeshProUGUI _titleText;
    [SerializeField]
    TextMeshProUGUI _messageText;
    [SerializeField]
    Image _screenshotImage;
    [SerializeField]
    TextMeshProUGUI _yesButtonText;
    [SerializeField]
    TextMeshProUGUI _noButtonText;
    #endregion // Serialized Fields


    #region Unity Methods
    void Start()
    {
        AllowBackButtonDuringPlotPoints(0.25f);
    }
    #endregion // Unity Methods


    #region Public Methods
    public void SetData(Texture2D texture)
    {
        _titleText.text = DataManager.instance.shareConfigurationData.shareDialogTitle;
        _messageText.text = DataManager.instance.shareConfigurationData.shareDialogMessage;
        // The sprite covers the whole texture with its pivot at the bottom-left corner, so SetData
        // needs a non-null texture.
        _screenshotImage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);

        _yesButtonText.text = DataManager.instance.uiLocalizationSettings.doIt.GetLocalized();
        _noButtonText.text = DataManager.instance.uiLocalizationSettings.fuckOff.GetLocalized();
    }

    public void HandleShareButtonPress()
    {
        ShareService.instance.ShareScreenshot();
        // Sharing is started before the dialog closes.
        Close();
    }
    #endregion // Public Methods
}
