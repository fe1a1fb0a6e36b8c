/*
 * Builds the popups the Facebook friends screens show for errors, logout and missing permissions,
 * each filled with configured localized text. Every helper opens a dialog through ScreenManager
 * and runs the optional ready callback first. It then initializes the dialog and attaches the
 * optional close callback. ShowErrorDialog turns a service error into one of these popups. It
 * unwraps a Facebook connect error when one is present and otherwise shows the error's own
 * message.
 */
using System;
using UnityEngine;

public static class FacebookFriendsDialogUtilities
{
    /// <summary>
    /// Shared by the failed-login, profile-retrieval and paging cases of ShowErrorDialog; the popup
    /// offers only an OK button.
    /// </summary>
    public static void ShowFacebookErrorDialog(Action onDialogReady, Action<DialogBase> onDialogClosed)
    {
        // onDialogReady runs before Initialize, so a caller such as the friends dialog can raise
        // its overlay as soon as the popup exists.
        ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, delegate (BasicDialog dialog)
        {
            if (onDialogReady != null)
            {
                onDialogReady.Invoke();
            }

            dialog.Initialize(DataManager.instance.facebookFriendsConfigurationData.facebookErrorTitle, DataManager.instance.facebookFriendsConfigurationData.facebookErrorMessage, DataManager.instance.uiLocalizationSettings.okButton, null, null, true, true);

            if (onDialogClosed != null)
            {
                dialog.onClosed += onDialogClosed;
            }
        });
    }

    /// <summary>
    /// Choosing yes calls FacebookConnectService.LogOut; no action is bound to no. The close
    /// callback runs either way.
    /// </summary>
    public static void ShowFacebookLogoutDialog(Action onDialogReady, Action<DialogBase> onDialogClosed)
    {
        ScreenManager.instance.ShowDialogAsync<YesNoDialog>("YesNoDialog", true, false, delegate (YesNoDialog dialog)
        {
            if (onDialogReady != null)
            {
                onDialogReady.Invoke();
            }

            dialog.Initialize(DataManager.instance.facebookFriendsConfigurationData.logoutDialogTitle,
                DataManager.instance.facebookFriendsConfigurationData.logoutDialogContent,
              DataManager.instance.uiLocalizationSettings.yes,
                DataManager.instance.uiLocalizationSettings.no,
                    () => FacebookConnectService.instance.LogOut(),
                    null);

            if (onDialogClosed != null)
            {
                dialog.onClosed += onDialogClosed;
            }
        });
    }

    /// <summary>
    /// Opened through ShowDialogSync rather than ShowDialogAsync, with the same
    /// ready-then-initialize order as the other helpers.
    /// </summary>
    public static void ShowFacebookNotAvailableDialog(Action onDialogReady, Action<DialogBase> onDialogClosed)
    {
        ScreenManager.instance.ShowDialogSync<BasicDialog>("BasicDialog", true, false, delegate (BasicDialog dialog)
        {
            if (onDialogReady != null)
            {
                onDialogReady.Invoke();
            }

            dialog.Initialize(
                DataManager.instance.facebookFriendsConfigurationData.facebookNotAvailableTitle,
                DataManager.instance.facebookFriendsConfigurationData.facebookNotAvailableBody,
                DataManager.instance.uiLocalizationSettings.okButton,
               null, null, true, false);


            if (onDialogClosed != null)
            {
                dialog.onClosed += onDialogClosed;
            }
        });
    }

    /// <summary>
    /// The description is passed in, so the profile and friends permission cases share one dialog.
    /// Accepting calls FacebookConnectService.ForceLogIn with no callbacks.
    /// </summary>
    public static void ShowFacebookPermissionsMissingDialog(string permissionMissingDescription, Action onDialogReady, Action<DialogBase> onDialogClosed)
    {
        ScreenManager.instance.ShowDialogAsync<YesNoDialog>("YesNoDialog", true, false, delegate (YesNoDialog dialog)
        {
            if (onDialogReady != null)
            {
                onDialogReady.Invoke();
            }

            dialog.Initialize(DataManager.instance.facebookFriendsConfigurationData.permissionMissingTitle, 
                permissionMissingDescription,
                DataManager.instance.facebookFriendsConfigurationData.permissionMissingYesButton,
                DataManager.instance.facebookFriendsConfigurationData.permissionMissingNoButton,
                () => FacebookConnectService.instance.ForceLogIn(null, null), null);

            if (onDialogClosed != null)
            {
                dialog.onClosed += onDialogClosed;
            }
        });
    }

    /// <summary>
    /// The title is the generic localized error label. The description is shown as given; for
    /// errors without a Facebook connect code, it is the service error's message.
    /// </summary>
    public static void ShowBasicErrorDialog(string description, Action onDialogReady, Action<DialogBase> onDialogClosed)
    {
        ScreenManager.instance.ShowDialogSync<BasicDialog>("BasicDialog", true, false, delegate (BasicDialog dialog)
        {
            if (onDialogReady != null)
            {
                onDialogReady.Invoke();
            }

            dialog.Initialize(DataManager.instance.uiLocalizationSettings.error,
                               description,
                               DataManager.instance.uiLocalizationSettings.okButton,
                              null, null, true, false);

            if (onDialogClosed != null)
            {
                dialog.onClosed += onDialogClosed;
            }
        });
    }



    /// <summary>
    /// Reduces the error to a FacebookConnectServiceError when it is one, or when it is a
    /// leaderboard error that carries one. It then picks a popup by the error code. For example, a
    /// leaderboard error wrapping MissingUserFriendsPermission shows the permissions dialog with
    /// the friends description.
    /// </summary>
    public static void ShowErrorDialog(AbstractServiceError error, Action onErrorDialogReady, Action<DialogBase> onErrorDialogClosed)
    {
        FacebookConnectServiceError fbError = null;

        if (error is FacebookLeaderboardServiceError)
        {
            FacebookLeaderboardServiceError facebookLeaderboardServiceError = (FacebookLeaderboardServiceError)error as FacebookLeaderboardServiceError;

            if (facebookLeaderboardServiceError.HasFacebookConnectError())
            {
                fbError = facebookLeaderboardServiceError.facebookConnectServiceError;
            }
        }
        else if (error is FacebookConnectServiceError)
        {
            fbError = (FacebookConnectServiceError)error as FacebookConnectServiceError;
        }

        // An error with no connect error code goes to the basic dialog with error.message; this
        // includes a leaderboard error that wraps none. A code not listed in the switch shows no
        // dialog, so neither callback runs.
        if (fbError != null && fbError.HasFacebookConnectError())
        {
            switch (fbError.facebookConnectError)
            {
                case FacebookConnectServiceError.FacebookConnectError.FacebookNotInitialized:
                    FacebookFriendsDialogUtilities.ShowFacebookNotAvailableDialog(onErrorDialogReady, onErrorDialogClosed);
                    break;

                // Failed login, profile retrieval failure and paging errors all share the generic
                // Facebook error popup.
                case FacebookConnectServiceError.FacebookConnectError.FailedLogin:
                    FacebookFriendsDialogUtilities.ShowFacebookErrorDialog(onErrorDialogReady, onErrorDialogClosed);
                    break;

                case FacebookConnectServiceError.FacebookConnectError.FailedToRetrieveProfile:
                    FacebookFriendsDialogUtilities.ShowFacebookErrorDialog(onErrorDialogReady, onErrorDialogClosed);
                    break;

                // A cancelled login is reported as a plain error with a configured message, not as
                // the Facebook error popup.
                case FacebookConnectServiceError.FacebookConnectError.LoginCanceled:
                    FacebookFriendsDialogUtilities.ShowBasicErrorDialog(DataManager.instance.facebookFriendsConfigurationData.facebookLoginCancelledMessage, onErrorDialogReady, onErrorDialogClosed);
                    break;

                case FacebookConnectServiceError.FacebookConnectError.MissingPublicProfilePermission:
                    FacebookFriendsDialogUtilities.ShowFacebookPermissionsMissingDialog(
                        DataManager.instance.facebookFriendsConfigurationData.profilePermissionMissingDescription, onErrorDialogReady, onErrorDialogClosed);
                    break;

                case FacebookConnectServiceError.FacebookConnectError.MissingUserFriendsPermission:
                    FacebookFriendsDialogUtilities.ShowFacebookPermissionsMissingDialog(
                        DataManager.instance.facebookFriendsConfigurationData.friendsPermissionMissingDescription, onErrorDialogReady, onErrorDialogClosed);
                    break;

                case FacebookConnectServiceError.FacebookConnectError.PagingError:
                    FacebookFriendsDialogUtilities.ShowFacebookErrorDialog(onErrorDialogReady, onErrorDialogClosed);
                    break;
            }
        }
        else
        {
            FacebookFriendsDialogUtilities.ShowBasicErrorDialog(error.message, onErrorDialogReady, onErrorDialogClosed);
        }
        
    }
}
