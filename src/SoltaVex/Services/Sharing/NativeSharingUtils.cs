using System;
using System.Collections;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace SoltaVex.Services.Sharing
{
    /// <summary>
    /// Screenshots, the device's share sheet and the clipboard. TakeScreenshot captures the screen
    /// at the end of the frame, keeps it as screenshot and raises OnScreenshotTaken;
    /// OpenNativeShareDialog shares that screenshot with a message through the device and raises
    /// OnShareComplete with an empty error when the sheet was closed normally, else the result.
    /// </summary>
    public static class NativeSharingUtils
    {
        public static event Action<Texture2D> OnScreenshotTaken;
        public static event Action<string> OnShareComplete;

        private static ScreenshotRunner _runner;

        /// <summary>
        /// The last screenshot taken, or null before the first.
        /// </summary>
        public static Texture2D screenshot { get; private set; }

        /// <summary>
        /// onBeforeScreenshot runs first (to hide what should not be captured), the screen is
        /// captured once the frame is drawn, then onAfterScreenshot runs and OnScreenshotTaken is
        /// raised.
        /// </summary>
        public static void TakeScreenshot(Action onBeforeScreenshot, Action onAfterScreenshot)
        {
            if (_runner == null)
            {
                GameObject runnerObject = new GameObject("NativeSharingUtils");
                runnerObject.hideFlags = HideFlags.HideInHierarchy;
                UnityEngine.Object.DontDestroyOnLoad(runnerObject);
                _runner = runnerObject.AddComponent<ScreenshotRunner>();
            }

            _runner.StartCoroutine(TakeScreenshotCoroutine(onBeforeScreenshot, onAfterScreenshot));
        }

        private static IEnumerator TakeScreenshotCoroutine(Action onBeforeScreenshot, Action onAfterScreenshot)
        {
            if (onBeforeScreenshot != null)
            {
                onBeforeScreenshot();
            }

            yield return new WaitForEndOfFrame();

            // Only the last screenshot is kept.
            if (screenshot != null)
            {
                UnityEngine.Object.Destroy(screenshot);
            }
            screenshot = ScreenCapture.CaptureScreenshotAsTexture();

            if (onAfterScreenshot != null)
            {
                onAfterScreenshot();
            }

            if (OnScreenshotTaken != null)
            {
                OnScreenshotTaken(screenshot);
            }
        }

        /// <summary>
        /// Opens the device's share sheet with the message and the last screenshot (if any).
        /// </summary>
        public static void OpenNativeShareDialog(string message)
        {
            ShareSheet shareSheet = new ShareSheet();
            shareSheet.Text = message;
            if (screenshot != null)
            {
                shareSheet.AttachImage(screenshot);
            }

            NPBinding.Sharing.ShowView(shareSheet, result =>
            {
                HandleShareFinished(result == eShareResult.CLOSED ? string.Empty : result.ToString());
            });
        }

        /// <summary>
        /// error is empty when the sheet was closed normally.
        /// </summary>
        private static void HandleShareFinished(string error)
        {
            if (OnShareComplete != null)
            {
                OnShareComplete(error);
            }
        }

        public static void CopyToClipboard(string text)
        {
            GUIUtility.systemCopyBuffer = text;
        }

        /// <summary>
        /// Hidden object that runs the end-of-frame capture.
        /// </summary>
        private class ScreenshotRunner : MonoBehaviour
        {
        }
    }
}
