/*
 * Coroutine that runs the rate-game prompt flow only while the user's rateGameReminder flag is
 * set, and otherwise ends at once. It uses a native flow when NativeRateAppUtils reports support
 * and a like-or-hate flow otherwise, and it keeps plot point taps ignored while it waits. The
 * button handlers open follow-up dialogs, send LikeGame events through Mentor and may clear
 * rateGameReminder. The follow-up paths reach CompletePlotPoint, which restores taps and sets the
 * field the wait loop reads. State is kept in fields because the handlers run outside the
 * coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.Localization;
using SoltaVex.Services.Mentor;
using SoltaVex.Services.RateApp;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Show/Rate Game Popup")]
    public class ShowRateGamePopup : PlotPointAction
    {
        /// <summary>
        /// Kept so the button handlers, which run outside Perform, can restore taps on the same
        /// plot point.
        /// </summary>
        IPlotPointDelegate _plotPoint;
        /// <summary>
        /// Reset to false at the start of each run and set to true only by CompletePlotPoint.
        /// </summary>
        bool _complete;
        bool _showNativeDialogFlow;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // With the reminder off, no dialog is shown and the action completes immediately.
            if (UserData.current.rateGameReminder)
            {
                _plotPoint = plotPoint;
                _plotPoint.ignoreTaps = true;
                _complete = false;

                _showNativeDialogFlow = NativeRateAppUtils.IsRateAppSupported();

                if (_showNativeDialogFlow)
                {
                    // On the native path, the yes handler requests the platform rating prompt
                    // directly, while the no handler shares the hate-game path.
                    ScreenManager.instance.ShowDialogAsync<YesNoDialog>("iOS_RateGameDialog", true, false, (rateGameDialog) =>
                    {
                        string title = DataManager.instance.uiLocalizationSettings.nativeRateGameTitle.GetLocalized();
                        string yesButtonText = DataManager.instance.uiLocalizationSettings.nativeRateGameYesButton.GetLocalized();
                        string noButtonText = DataManager.instance.uiLocalizationSettings.nativeRateGameNoButton.GetLocalized();
                        string content = DataManager.instance.uiLocalizationSettings.nativeRateGameContent.GetLocalized();

                        rateGameDialog.Initialize(title, content, yesButtonText, noButtonText, OnNativeRateGameClicked, OnHateGameClicked);
                    });
                }
                else
                {
                    ScreenManager.instance.ShowDialogAsync<YesNoDialog>("YesNoDialog", true, false, (likeGameDialog) =>
                    {
                        string title = DataManager.instance.uiLocalizationSettings.likeGameDialogTitle.GetLocalized();
                        string yesButtonText = DataManager.instance.uiLocalizationSettings.likeGameButton.GetLocalized();
                        string noButtonText = DataManager.instance.uiLocalizationSettings.hateGameButton.GetLocalized();
                        string content = DataManager.instance.uiLocalizationSettings.likeGameContent.GetLocalized();

                        likeGameDialog.Initialize(title, content, yesButtonText, noButtonText, OnLikeGameClicked, OnHateGameClicked);
                    });
                }

                while (!_complete)
                {
                    yield return null;
                }

                yield return new WaitUntil(() => _complete);
            }
        }

        private void OnHateGameClicked()
        {
            // Saying no turns off the reminder first, so this flow is skipped in later runs while
            // the flag stays false.
            UserData.current.rateGameReminder = false;

            Mentor.Instance.SendEvent(new ELRIRAActionEvent("LikeGame", "no"));

            ScreenManager.instance.ShowDialogAsync<YesNoDialog>("YesNoDialog", true, false, (leaveFeedbackDialog) =>
            {
                string title = DataManager.instance.uiLocalizationSettings.leaveFeedbackDialogTitle.GetLocalized();
                string yesButtonText = DataManager.instance.uiLocalizationSettings.leaveFeedbackButton.GetLocalized();
                string noButtonText = DataManager.instance.uiLocalizationSettings.dontLeaveFeedbackButton.GetLocalized();
                string content = DataManager.instance.uiLocalizationSettings.leaveFeedbackContent.GetLocalized();

                // The no button gets a null handler; whichever button is used, the dialog's
                // onClosed completes the plot point.
                leaveFeedbackDialog.Initialize(title, content, yesButtonText, noButtonText, OnLeaveFeedbackClicked, null);
                leaveFeedbackDialog.onClosed += (closedDialog) => 
                {
                    CompletePlotPoint(); 
                };
            });
        }

        private void OnLeaveFeedbackClicked()
        {
            // Opens the configured feedback URL; completion still comes from the feedback dialog's
            // onClosed.
            Application.OpenURL(DataManager.instance.coreConfigurationData.androidRateFeedbackUrl);
        }

        private void OnLikeGameClicked()
        {
            Mentor.Instance.SendEvent(new ELRIRAActionEvent("LikeGame", "yes"));

            ScreenManager.instance.ShowDialogAsync<RateGameDialog>("RateGameDialog", true, false, (dialog) =>
            {
                dialog.Setup();
                // A named method is used instead of a lambda, so OnRateGameDialogClosed can
                // unsubscribe itself.
                dialog.onClosed += OnRateGameDialogClosed;
            });
        }

        private void OnNativeRateGameClicked()
        {
            Mentor.Instance.SendEvent(new ELRIRAActionEvent("LikeGame", "yes"));

            NativeRateAppUtils.RequestRateApp();
            UserData.current.rateGameReminder = false;

            CompletePlotPoint();
        }

        private void OnRateGameDialogClosed(DialogBase closedDialog)
        {
            closedDialog.onClosed -= OnRateGameDialogClosed;

            // If the rating dialog left rateGameReminder set, a rate-later dialog is shown, and
            // the step completes as soon as that dialog loads, not when it closes.
            if (UserData.current.rateGameReminder)
            {
                ScreenManager.instance.ShowDialogAsync<RateLaterDialog>("RateLaterDialog", true, false, (dialog) =>
                {
                    CompletePlotPoint();
                });
            }
            else
            {
                CompletePlotPoint();
            }
        }

        /// <summary>
        /// The only place that ends the wait; it uses the stored plot point because the handlers
        /// receive no parameter for it.
        /// </summary>
        private void CompletePlotPoint()
        {
            _plotPoint.ignoreTaps = false;
            _complete = true;
        }
    }    
}
