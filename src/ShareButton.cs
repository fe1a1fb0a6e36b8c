/*
 * Drives a share button. On press it switches chosen objects into screenshot state, asks
 * ShareService for a screenshot, then opens a ShareDialog showing it and restores the objects when
 * that dialog closes. The _takingScreenshot flag links the screenshot coroutine and the completion
 * callback so that only one of them proceeds: completion clears it and opens the dialog, otherwise
 * the timeout clears it and restores the objects. A second timeout covers a dialog that never
 * opens.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShareButton : MonoBehaviour
{
    #region Public Fields
    public Action OnBeforeScreenshot;
    public Action OnAfterScreenshot;
    #endregion // Public Fields


    #region Serialized Fields
    [SerializeField]
    [Tooltip("Optional. Container to place share dialog")]
    Transform _dialogContainer;
    [SerializeField]
    GameObject[] _hideObjectsInScreenshot;
    [SerializeField]
    GameObject[] _showObjectsInScreenshot;
    #endregion // Serialized Fields


    #region Private Fields
    ShareService _shareService;
    SoltaVex.Core.Task _screenshotTask;
    bool _takingScreenshot;
    SoltaVex.Core.Task _showDialogTask;
    #endregion // Private Fields


    #region Unity Methods
    public void HandlePress()
    {
        // Presses are ignored while a screenshot is pending.
        if (!_takingScreenshot)
        {
            _shareService = _shareService ?? FindObjectOfType<ShareService>();
            // Any earlier screenshot task is stopped before a new one is created.
            _screenshotTask?.Stop();
            _screenshotTask = new(TakeScreenshot());
        }
    }
    #endregion // Unity Methods


    #region Private Methods
    void HandleBeforeScreenshot()
    {
        for (int i = 0; i < _hideObjectsInScreenshot.Length; i++)
        {
            _hideObjectsInScreenshot[i].SetActive(false);
        }
        for (int i = 0; i < _showObjectsInScreenshot.Length; i++)
        {
            _showObjectsInScreenshot[i].SetActive(true);
        }
        OnBeforeScreenshot?.Invoke();
    }

    void HandleAfterScreenshot()
    {
        for (int i = 0; i < _hideObjectsInScreenshot.Length; i++)
        {
            _hideObjectsInScreenshot[i].SetActive(true);
        }
        for (int i = 0; i < _showObjectsInScreenshot.Length; i++)
        {
            _showObjectsInScreenshot[i].SetActive(false);
        }
        OnAfterScreenshot?.Invoke();
    }

    IEnumerator TakeScreenshot()
    {
        _takingScreenshot = true;
        HandleBeforeScreenshot();
        // Hiding and showing were already done just above, so no extra before or after callbacks
        // are passed.
        _shareService.TakeScreenshot(null, null, HandleScreenshotComplete);
        // Defaults to 5 seconds; this is replaced by the configured shareFailedTimeout when the
        // configuration is available.
        float timeout = 5f;
        if (DataManager.instance != null && DataManager.instance.shareConfigurationData != null)
        {
            timeout = DataManager.instance.shareConfigurationData.shareFailedTimeout;
        }
        yield return new WaitForSeconds(timeout);
        if (_takingScreenshot)
        {
            _takingScreenshot = false;
            // Reached only if no completion arrived in time; passing null skips the unsubscribe
            // and just restores the objects.
            HandleShareDialogClosed(null);
        }
    }

    void HandleScreenshotComplete()
    {
        if (_takingScreenshot)
        {
            _takingScreenshot = false;
            _showDialogTask?.Stop();
            _showDialogTask = new(ShowDialog());
        }
    }

    IEnumerator ShowDialog()
    {
        bool dialogOpen = false;
        ScreenManager.instance.ShowDialogAsync<ShareDialog>("ShareDialog", true, false, delegate (ShareDialog dialog)
        {
            dialogOpen = true;
            if (_dialogContainer != null)
            {
                dialog.transform.SetParent(_dialogContainer, false);
            }
            dialog.SetData(ShareService.instance.GetScreenshot());
            // The objects stay in screenshot state while the dialog is open and are restored by
            // this handler when it closes.
            dialog.onClosed += HandleShareDialogClosed;
        });
        float timeout = 5f;
        if (DataManager.instance != null && DataManager.instance.shareConfigurationData != null)
        {
            timeout = DataManager.instance.shareConfigurationData.shareFailedTimeout;
        }
        yield return new WaitForSeconds(timeout);
        // dialogOpen is set only inside the show callback, so if no dialog opened within the
        // timeout the objects are still restored.
        if (!dialogOpen)
        {
            HandleShareDialogClosed(null);
        }
    }

    void HandleShareDialogClosed(DialogBase dialog)
    {
        if(dialog != null)
        {
            dialog.onClosed -= HandleShareDialogClosed;
        }
        HandleAfterScreenshot();
    }
    #endregion // Private Methods
}
