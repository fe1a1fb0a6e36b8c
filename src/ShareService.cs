/*
 * Wraps the native sharing utilities. TakeScreenshot runs one capture at a time and stores its
 * completion callback. The native screenshot event starts a fade on a flash image, and the busy
 * flag is cleared and the callback run only after that fade ends. The texture is read back from
 * the native utilities, and sharing opens the native share dialog.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ShareService : ServiceBase, IResettable
{
    #region Public Properties
    public static ShareService instance
    {
        get
        {
            // Each access registers for reset again; Reset nulls the cached instance so that the
            // next access searches the scene again.
            _instance = _instance ?? FindObjectOfType<ShareService>();
            _instance.RegisterForReset();
            return _instance;
        }
    }
    #endregion // Public Properties

    #region Private Fields
    static ShareService _instance;

    [SerializeField]
    Image _flash;
    Action _onScreenshotComplete;
    bool _isTakingScreenshot;
    #endregion // Private Fields

    #region Public Methods
    void IResettable.Reset()
    {
        _instance = null;
    }

    public override void Initialize()
    {
        // Clears any pending callback and busy state; the event subscription made here is removed
        // in OnDestroy.
        _onScreenshotComplete = null;
        _isTakingScreenshot = false;

        SoltaVex.Services.Sharing.NativeSharingUtils.OnScreenshotTaken += HandleScreenshotTaken;
    }

    protected override void OnDestroy()
    {
        SoltaVex.Services.Sharing.NativeSharingUtils.OnScreenshotTaken -= HandleScreenshotTaken;
    }

    public void TakeScreenshot(Action OnBeforeScreenshot, Action OnAfterScreenshot, Action OnComplete)
    {
        // While a capture is pending, further calls are dropped along with their OnComplete, so
        // only the first caller is notified.
        if(!_isTakingScreenshot)
        {
            _isTakingScreenshot = true;
            _onScreenshotComplete = OnComplete;
            SoltaVex.Services.Sharing.NativeSharingUtils.TakeScreenshot(OnBeforeScreenshot, OnAfterScreenshot);
        }
    }

    void HandleScreenshotTaken(Texture2D screenshot)
    {
        // The busy flag stays set until the flash has faded, so a new capture cannot start
        // mid-flash.
        Flash(() =>
        {
            _isTakingScreenshot = false;
            _onScreenshotComplete?.Invoke();
        });
    }

    public Texture2D GetScreenshot()
    {
        return SoltaVex.Services.Sharing.NativeSharingUtils.screenshot;
    }

    public string GetShareMessage()
    {
        return DataManager.instance.shareConfigurationData.embeddedMessage;
    }

    public void ShareScreenshot()
    {
        SoltaVex.Services.Sharing.NativeSharingUtils.OpenNativeShareDialog("");
    }
    #endregion // Public Methods


    #region Private Methods
    void HandleFacebookShareComplete(string error)
    {
        SoltaVex.Services.Sharing.NativeSharingUtils.OnShareComplete -= HandleFacebookShareComplete;
        if (string.IsNullOrEmpty(error))
        {
            ScreenManager.instance.ShowDialogSync<BasicDialog>("BasicDialog", true, true, delegate (BasicDialog dialog)
            {
                dialog.Initialize("", UILocalizationSettings.main.complete, UILocalizationSettings.main.decent);
            });
        }
    }

    void Flash(Action callback)
    {
        ResetFlash();
        _flash.gameObject.SetActive(true);
        // Fades alpha from 1 to 0 over 0.5 seconds; at the end Fade deactivates the image and then
        // runs the callback.
        StartCoroutine(Fade(_flash, 1f, 0f, .5f, .1f, null, OnComplete: () => callback?.Invoke()));
    }

    void ResetFlash()
    {
        Color color = _flash.color;
        color.a = 1;
        _flash.color = color;
        _flash.gameObject.SetActive(false);
    }

    IEnumerator Fade(Image image, float start, float target, float time, float delay, Action OnUpdate, Action OnComplete)
    {
        float elapsedTime = 0;

        while (elapsedTime < time)
        {
            float blend = elapsedTime / time;

            Color color = image.color;
            color.a = Mathf.Lerp(start, target, blend);
            image.color = color;
            // With Flash's 0.5 s duration and 0.2 s frames, the blends are 0, 0.4 and 0.8 (alpha
            // 1, 0.6, 0.2), and then an elapsed time of 0.6 ends the loop.
            elapsedTime = Mathf.Clamp01(elapsedTime + Time.deltaTime);
            OnUpdate?.Invoke();
            yield return null;
        }

        // The exact target alpha is written here because the last blend inside the loop stops
        // short of 1.
        Color endColor = image.color;
        endColor.a = target;
        image.color = endColor;

        // A frame is yielded before deactivating and another before the callback, so OnComplete
        // runs two frames after the final alpha is set.
        yield return null;

        if (target == 0)
        {
            image.gameObject.SetActive(false);
        }

        yield return null;

        OnComplete?.Invoke();
    }
    #endregion // Private Methods
}
