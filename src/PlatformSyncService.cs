/*
 * Links this device's save to the platform game-services account signed in through NPBinding, as a
 * singleton component found in the scene. After a delayed start it either runs the linking request
 * at once (signed in but no stored ID) or runs the disconnect check, which it repeats on every
 * resume. RequestGameServicesConnection compares the live identifier with the stored one and
 * either asks the backend for the account's details or reports a mismatch. Backend replies lead to
 * dialogs whose choices, and backend errors, end in SetConnectionStatus or a sign-out. The state
 * they share is GenericStore's gameServicesID and loadDataUsingGameServiceID, plus the
 * platform-choice dialog held while it is open.
 */
using UnityEngine;

public class PlatformSyncService: ServiceBase, IResettable
{
    /// <summary>
    /// Cached singleton, filled on first access to instance and cleared by IResettable.Reset so the
    /// next access searches the scene again.
    /// </summary>
    private static PlatformSyncService _instance;

    public static PlatformSyncService instance
    {
        get
        {
            // The scene search runs only while the cache is empty, and the result is registered
            // for reset so a later game reset clears it.
            if (_instance == null)
            {
                _instance = FindObjectOfType<PlatformSyncService>();
                _instance.RegisterForReset();
            }

            return _instance;
        }
    }


    /// <summary>
    /// Raised by both SetConnectionStatus overloads after GenericStore has been updated, so
    /// listeners read the new link values.
    /// </summary>
    public event System.Action OnAccountLinkedUpdate;

    #region IResettable implementation

    void IResettable.Reset()
    {
        // Only the static cache is dropped; the next instance access finds and registers a
        // component again.
        _instance = null;
    }

    #endregion
   
    
    private bool _authenticationStatusOverriden;

    //Choose linking workflow "type of platform"
    private LinkDevicePlatformDialog _currentChoosePlatformDlg;


    public override void Initialize()
    {
        base.Initialize();
        // Initialize returns at once; the real start-up runs in the coroutine below.
        StartCoroutine(DelayedInitialization());
    }

    private System.Collections.IEnumerator DelayedInitialization()
    {
        // Waits a fixed ten seconds and then for BaseGameController to finish initializing,
        // because later steps read its user and pause event.
        yield return new WaitForSeconds(10);
        yield return new WaitUntil(() => BaseGameController.instance.isInitialized == true);

        // Forcing the link needs both a signed-in user and no stored ID: signed in with
        // gameServicesID empty gives true, while signed in with an ID already stored gives false
        // and goes to CheckForDisconnect.
        bool shouldForceGameServicesLink = instance.IsPlayerAuthenticated();
        shouldForceGameServicesLink = shouldForceGameServicesLink && 
            string.IsNullOrEmpty(SoltaVex.GenericStore.GenericStore.instance.gameServicesID);

        if (shouldForceGameServicesLink)
        {
            // A null onCompleted is allowed because every path that might call it checks for null
            // first.
            instance.OnGameServicesAuthResponseReceivedHandler(true, null, null);
        }
        else
        {
            CheckForDisconnect();
        }

        //Android side "Account Unnexpectedly Signed Out" event
        BaseGameController.instance.onApplicationPause -= OnApplicationPause;
        // Removing the handler before adding it keeps a single subscription if this coroutine ever
        // runs again.
        BaseGameController.instance.onApplicationPause += OnApplicationPause;
    }



    private void OnApplicationPause(bool pause)
    {
        // Acts only on resume (pause false), not when the app goes to the background.
        if (!pause)
        {
            CheckForDisconnect();
        }
    }

    private void CheckForDisconnect()
    {
        // Starts true when the platform user is not signed in; the next two lines narrow it to
        // cases where the store is set to load through game services and a ScreenManager exists.
        bool couldNotBeAuthCheck = !NPBinding.GameServices.LocalUser.IsAuthenticated;

        //Load Data using Game Services
        couldNotBeAuthCheck = couldNotBeAuthCheck && SoltaVex.GenericStore.GenericStore.instance.loadDataUsingGameServiceID;

        couldNotBeAuthCheck = couldNotBeAuthCheck && ScreenManager.instance != null;

        // When all three hold, the only action taken here is logging an error.
        if (couldNotBeAuthCheck)
        {
            SoltaVex.Core.Debug.LogErrorFormat(
                "[PlatformSyncService] Attempting to disconnect from Game Services. Local User [{0}]",
                NPBinding.GameServices.LocalUser.IsAuthenticated
            );
        }
    }

    //Here to override main codebase
    public void SetConnectionStatus(bool loadDataUsingGameServiceID, string gameServicesID)
    {
        //Setting values this way for now
        SoltaVex.GenericStore.GenericStore.instance.loadDataUsingGameServiceID = loadDataUsingGameServiceID;
        // The flag and the ID are both overwritten before listeners are notified; passing an empty
        // ID clears the stored link ID.
        SoltaVex.GenericStore.GenericStore.instance.gameServicesID = gameServicesID;

        if (OnAccountLinkedUpdate != null)
        {
            OnAccountLinkedUpdate();
        }
    }



    /// <summary>
    /// Changes only the flag and leaves the stored gameServicesID as it was.
    /// </summary>
    public void SetConnectionStatus(bool loadDataUsingGameServiceID)
    {
        //Setting values this way for now
        SoltaVex.GenericStore.GenericStore.instance.loadDataUsingGameServiceID = loadDataUsingGameServiceID;

        if (OnAccountLinkedUpdate != null)
        {
            OnAccountLinkedUpdate();
        }
    }

    public bool IsPlayerAuthenticated()
    {
        return NPBinding.GameServices.LocalUser.IsAuthenticated;
    }
    public void StartLinkDeviceWorkflow()
    {
        // The dialog arrives through a callback and may be null, in which case no handlers are
        // attached and the field stays unset.
        ScreenManager.instance.ShowDialogAsync<LinkDevicePlatformDialog>("LinkDevicePlatformDialog", instantClose: true, false, (LinkDevicePlatformDialog dialog) =>
        {
            if (dialog != null)
            {
                _currentChoosePlatformDlg = dialog;
                // On close the choice handlers are detached and the field cleared, so the handlers
                // stop pointing at a closed dialog and the selection handlers' null checks then
                // skip closing it.
                _currentChoosePlatformDlg.onClosed += (DialogBase baseDialog) =>
                {
                    if (_currentChoosePlatformDlg != null)
                    {
                        //Release Anyways
                        _currentChoosePlatformDlg.onSamePlatformChoiceSelected -= OnSamePlatformChoiceSelectedHandler;
                        _currentChoosePlatformDlg.onAnotherPlatformChoiceSelected -= OnAnotherPlatformChoiceSelectedHandler;
                        _currentChoosePlatformDlg = null;
                    }
                };

                //Choose the same platform 
                _currentChoosePlatformDlg.onSamePlatformChoiceSelected += OnSamePlatformChoiceSelectedHandler;

                //OR MORE PLATFORMS
                _currentChoosePlatformDlg.onAnotherPlatformChoiceSelected += OnAnotherPlatformChoiceSelectedHandler;
            }

        }, -1);
    }

    /// <summary>
    /// Opens the same-platform dialog and, once it has been created, closes the chooser; that close
    /// runs the cleanup attached in StartLinkDeviceWorkflow.
    /// </summary>
    private void OnSamePlatformChoiceSelectedHandler()
    {
        ScreenManager.instance.ShowDialogAsync<LinkSamePlatformDialog>("LinkSamePlatformDialog", instantClose: true, false, (LinkSamePlatformDialog dialog) =>
        {
            if (dialog != null && _currentChoosePlatformDlg != null)
            {
                if (_currentChoosePlatformDlg != null)
                {
                    _currentChoosePlatformDlg.Close();
                }
            }
            
        }, -1);
    }

    /// <summary>
    /// Opens the help dialog and closes the chooser straight away, without waiting for the help
    /// dialog's callback.
    /// </summary>
    private void OnAnotherPlatformChoiceSelectedHandler()
    {
        //Show help dialog... not redirecting to settings just yet!
        ScreenManager.instance.ShowDialogAsync<HelpDialog>("HelpDialog", instantClose: true, false, (HelpDialog dialog) =>
        {
            if (dialog != null)
            {
                dialog.goBackToSettings = false;
            }

        }, -1);

        // The null check covers a chooser that has already closed and cleared the field.
        if (_currentChoosePlatformDlg != null)
        {
            _currentChoosePlatformDlg.Close();
        }
    }

    /// <summary>
    /// On success, RequestGameServicesConnection takes over calling onCompleted; on failure it is
    /// called here directly.
    /// </summary>
    public void OnGameServicesAuthResponseReceivedHandler(bool success, string errorMessage, System.Action onCompleted)
    {
        if (success)
        {
            //Pass this first
            RequestGameServicesConnection(onCompleted);
        }
        else
        {
            //Call register complete!
            if (onCompleted != null)
            {
                onCompleted();
            }
        }
    }


    public void RequestGameServicesConnection(System.Action onCompleted)
    {
        // Live identifier from the signed-in platform user, compared with the ID saved by an
        // earlier link.
        string gameServicesID = NPBinding.GameServices.LocalUser.Identifier;
        string savedGameServicesID = SoltaVex.GenericStore.GenericStore.instance.gameServicesID;

        // 1. If no device has linked to this game service before, then process to request linkdevicedetails
        // 2. If this device has linked to game service before but game service is empty, then process to request linkdevicedetails...
        // usually after developer reset happens 
        if ((string.IsNullOrEmpty(savedGameServicesID) && !string.IsNullOrEmpty(gameServicesID))
            || (savedGameServicesID == gameServicesID && !string.IsNullOrEmpty(gameServicesID)))
        {
            //Check this result into the back end!
            BackendServiceCallManager.instance.GetGameServiceDetails(gameServicesID, platformID: BaseGameController.instance.user.playerId,

                    (SoltaVex.ThirdParty.LitJson.JsonData jsonData) =>
                    {
                        //To Handle playerConfimRemote, playerConfirmLocal, and response specics
                        OnGameServiceDetailsReceivedHandler(jsonData);

                        // Runs right after the details handler, which may only have opened a
                        // confirmation dialog whose choice comes later.
                        if (onCompleted != null)
                        {
                            onCompleted();
                        }
                    },


                   (BackendError backendError) =>
                   {
                       // The error handler runs before any sign-out below, so it still sees an
                       // authenticated user and can register the ID or record the existing link.
                       OnGameServiceDetailsBackendErrorHandler(backendError);

                       //CHECK IF USER AUTHENTICATED, SIGN OUT ON error!
                       if (backendError.type != BackendError.BackendErrorTypeKey.INVALID_GAME_SERVICE_ID &&
                           backendError.type != BackendError.BackendErrorTypeKey.LINK_EXISTS &&
                           NPBinding.GameServices.LocalUser.IsAuthenticated)
                       {
                           NPBinding.GameServices.LocalUser.SignOut(null);
                       }

                       //Call this when done!
                       if (onCompleted != null)
                       {
                           onCompleted();
                       }
                   }
            );
        }
        else
        {
            // Mismatch branch: the platform user is signed out, a localized notice is shown, and
            // onCompleted runs without waiting for the notice to close.
            if (NPBinding.GameServices.LocalUser.IsAuthenticated)
            {
                NPBinding.GameServices.LocalUser.SignOut(null);
            }

            //GS_MISMATCH_EXCEPTION
            ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (BasicDialog dialog) =>
            {
                string gs_mismatchTitle = DataManager.instance.uiLocalizationSettings.gameServicesMismatchTitle.GetLocalized();
                string gs_mismatchOkButtonText = DataManager.instance.uiLocalizationSettings.okButton.GetLocalized();
                string gs_mismatchContent = DataManager.instance.uiLocalizationSettings.gameServicesMismatchContent.GetLocalized();
                
                dialog.Initialize(gs_mismatchTitle, gs_mismatchContent,
                    gs_mismatchOkButtonText, null, null,
                    hideCancel: true);

            }, -1);

            if (onCompleted != null)
            {
                onCompleted();
            }
        }
    }


    private void OnGameServiceDetailsReceivedHandler(SoltaVex.ThirdParty.LitJson.JsonData data)
    {
        // Remote values start as empty strings and -1, and are filled in only when the server's
        // save differs from this device's.
        string remoteSeason = string.Empty; string remoteLastSave = string.Empty;

        int remoteHashcoinAmount = -1;
        int remoteLiquorAmount = -1; 

        // Local values are gathered before parsing, so the comparison dialog has them even though
        // it is created later.
        string localSeason = "Season " + UserData.current.permanentSeasonNumber.ToString();
        System.DateTime lastModified = SoltaVex.GenericStore.GenericStore.instance.LastModifiedTime(SoltaVex.GenericStore.Category.User);
        string localLastSave = SoltaVex.GenericStore.GenericStore.GetLastSaveLabel(lastModified.ToLocalTime());
        int localHashcoinAmount = (int)UserData.current.hashCoins;
        int localLiquorAmount = (int)UserData.current.liquors;

        try
        {
            //Check id first, if they're the same then do nothing!
            string uidFromServer = (string)data["gameServiceUID"];
            // The same uid means the remote save already belongs to this device, so the remote
            // branch is taken with no prompt; that branch clears local files and restarts the
            // game.
            bool localSaveMatchesRemote = (uidFromServer.Equals(SoltaVex.GenericStore.GenericStore.instance.uid));

            if (localSaveMatchesRemote)
            {
                OnPlayerConfirmRemoteHandler();
            }
            else
            {
                //Update Smaller Stuff
                //SEASON #
                int seasonNumber = (int)data["gameServiceSeason"] + 1;
                remoteSeason = "Season " + seasonNumber.ToString();

                //LAST DATE SAVED
                System.DateTime lastSavedDate = BackendServiceCallManager.ParseServerDateUTC((string)data["gameServiceLastPlayed"]);
                remoteLastSave = SoltaVex.GenericStore.GenericStore.GetLastSaveLabel(lastSavedDate.ToLocalTime());

                //HASHCOINS/LIQUORS
                remoteHashcoinAmount = (int)data["gameServiceHashcoins"];
                // Any failed lookup or conversion in this block throws and lands in the catch,
                // which shows a general error and logs it.
                remoteLiquorAmount = (int)data["gameServiceLiquor"];

                //Ask Player if they want to Overwrite or Keep Remote File
                ScreenManager.instance.ShowDialogAsync<LinkDeviceSamePlatformConfirmationDialog>("LinkDeviceSamePlatformConfirmationDialog", instantClose: true, false, (LinkDeviceSamePlatformConfirmationDialog dialog) =>
                {
                    if (dialog != null)
                    {
                        // Each choice maps to a handler: remote clears local data and restarts,
                        // local asks the backend to move the link to this player, cancel signs
                        // out.
                        dialog.onRemoteSelected += OnPlayerConfirmRemoteHandler;
                        dialog.onLocalSelected += OnPlayerChooseLocalHandler;
                        dialog.onCanceled += OnPlayerCanceledSamePlatformLinkingHandler;
                        // Detaches the three choice handlers when the dialog closes so they do not
                        // stay attached to it.
                        dialog.onClosed += (DialogBase d) =>
                        {
                            if (dialog != null)
                            {
                                dialog.onRemoteSelected -= OnPlayerConfirmRemoteHandler;
                                dialog.onLocalSelected -= OnPlayerChooseLocalHandler;
                                dialog.onCanceled -= OnPlayerCanceledSamePlatformLinkingHandler;
                                dialog = null;
                            }
                        };

                        // The remote and local details are filled in after the handlers are
                        // attached, using values captured before the dialog was requested.
                        dialog.SetRemoteContentDetails(remoteSeason, remoteLastSave, remoteHashcoinAmount, remoteLiquorAmount);
                        dialog.SetLocalContentDetails(localSeason, localLastSave, localHashcoinAmount, localLiquorAmount);
                    }

                }, -1);
            }
        }
        catch (System.Exception e)
        {
            //General Error
            ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", instantClose: true, false, (BasicDialog dialog) =>
            {
                // Fixed text, unlike the localized strings used by the other dialogs.
                dialog.Initialize("Error", "There was an error retrieving Game Service Details. Please try again.", 
                    "OK", null, null);

            }, -1);

            SoltaVex.Core.Debug.LogErrorFormat("PlatformSyncService: There was an error when parsing server response. \n {0}", e);
        }
    }

    /// <summary>
    /// Handles a failed details request only while the platform user is still signed in; otherwise
    /// it just logs.
    /// </summary>
    private void OnGameServiceDetailsBackendErrorHandler(BackendError backendError)
    {
        //When Request fails, and no association is found, Masterclient makes the association (or call AddGameServiceIdRequest)
        if (NPBinding.GameServices.LocalUser.IsAuthenticated)
        {
            //Invalid Game Service ID!
            if (backendError.type == BackendError.BackendErrorTypeKey.INVALID_GAME_SERVICE_ID)
            {
                string gameServicesSID = NPBinding.GameServices.LocalUser.Identifier;

                // An unknown game-services ID is registered for this player; the result goes to
                // the add-ID handlers below.
                BackendServiceCallManager.instance.AddGameServicesID(gameServicesSID, BaseGameController.instance.user.playerId, 
                        (SoltaVex.ThirdParty.LitJson.JsonData jsonData) => { OnAddGameServiceIdResponseHandler(jsonData); }, 
                        (BackendError err) =>
                        {
                            OnAddGameServiceIdBackendErrorHandler(err);
                        }
                );
            }

            //Device ID already associated with another Game Service ID
            else if (backendError.type == BackendError.BackendErrorTypeKey.LINK_EXISTS)
            {
                // An existing link is recorded locally as active with the live identifier before
                // the player is told about it.
                SetConnectionStatus(loadDataUsingGameServiceID: true, gameServicesID: NPBinding.GameServices.LocalUser.Identifier);

                ScreenManager.instance.ShowDialogAsync<LinkDeviceGeneralDialog>("LinkDeviceGeneralDialog", true, false, (LinkDeviceGeneralDialog dialog) =>
                {
                    if (dialog != null)
                    {
                        dialog.SetContent(UILocalizationSettings.main.linkAlreadyExistForThisDevice.GetLocalized());
                    }

                }, -1);
            }

            else
            {
                // Every other error type is shown as the server being unreachable.
                ScreenManager.instance.ShowDialogAsync<LinkDeviceGeneralDialog>("LinkDeviceGeneralDialog", instantClose: true, false, (LinkDeviceGeneralDialog dialog) =>
                {
                    if (dialog != null)
                    {
                        dialog.SetContent(UILocalizationSettings.main.cannotContactServer.GetLocalized());
                    }

                }, -1);
            }
        }
        else
        {
            SoltaVex.Core.Debug.LogError("PlatformSyncService.OnGameServiceDetailsBackendErrorHandler: Player is not auth in game services. Failed to associate ID.");
        }
    }

    private void OnAddGameServiceIdResponseHandler(SoltaVex.ThirdParty.LitJson.JsonData data)
    {
        // Stays -1 when the reply has no "success" key, so the rejection branch runs; only a value
        // of exactly 1 counts as accepted.
        float result = -1f;
        if (data.Keys.Contains("success"))
        {
            result = (float)data["success"];

            if (result == 1f)
            {
                //Save gameservices ID!
                SetConnectionStatus(loadDataUsingGameServiceID: true, gameServicesID: NPBinding.GameServices.LocalUser.Identifier);
            }
        }

        if (result != 1f)
        {
            //Cancel
            SetConnectionStatus(loadDataUsingGameServiceID: false);
            // Rejection turns the flag off, leaves the stored ID unchanged, signs out, and shows
            // the rejected-code notice.
            NPBinding.GameServices.LocalUser.SignOut(new VoxelBusters.NativePlugins.LocalUser.SignOutCompletion(OnGameServicesSignOutCompletedHandler));

            ScreenManager.instance.ShowDialogAsync<LinkDeviceGeneralDialog>("LinkDeviceGeneralDialog", instantClose: true, false, (LinkDeviceGeneralDialog dialog) =>
            {
                if (dialog != null)
                {
                    dialog.SetContent(UILocalizationSettings.main.linkCodeRejectedByServer.GetLocalized());
                }

            }, -1);
        }
    }

    private void OnAddGameServiceIdBackendErrorHandler(BackendError backendError)
    {
        // Logs every failure, then treats LINK_EXISTS as a completed link and any other error as
        // grounds to sign out.
        SoltaVex.Core.Debug.LogError("PlatformSyncService: failed to associate game services ID on the back-end. [" + backendError.type.ToString() + "].");

        if (backendError.type == BackendError.BackendErrorTypeKey.LINK_EXISTS)
        {
            //Link already exists
            SetConnectionStatus(loadDataUsingGameServiceID: true, gameServicesID: NPBinding.GameServices.LocalUser.Identifier);
        }
        else
        {
            //Sign Out
            SetConnectionStatus(loadDataUsingGameServiceID: false);
            NPBinding.GameServices.LocalUser.SignOut(new VoxelBusters.NativePlugins.LocalUser.SignOutCompletion(OnGameServicesSignOutCompletedHandler));
        }
    }

    /// <summary>
    /// Taking the remote save: saving is blocked first, the local store files are cleared, and the
    /// link is recorded; the game resets when the success dialog closes.
    /// </summary>
    private void OnPlayerConfirmRemoteHandler()
    {
        //Block Local Saving!
        BaseGameController.instance.settings.blockSaving = true;

        SoltaVex.GenericStore.GenericStore.instance.ClearLocalStoreFiles();
        SetConnectionStatus(loadDataUsingGameServiceID: true, gameServicesID: NPBinding.GameServices.LocalUser.Identifier);

        ScreenManager.instance.ShowDialogAsync<LinkDeviceSuccessDialog>("LinkDeviceSuccessDialog", instantClose: true, false, (LinkDeviceSuccessDialog dialog) =>
        {
            if (dialog != null)
            {
                //Notify Player that game will restart afterwards.
                dialog.onClosed += (DialogBase d) =>
                {
                    BaseGameController.instance.ResetGame();
                };
            }

        }, -1);
    }

    private void OnPlayerCanceledSamePlatformLinkingHandler()
    {
        //Sign Out!
        SetConnectionStatus(loadDataUsingGameServiceID: false);
        // Cancelling turns off loading through game services and signs the platform user out.
        NPBinding.GameServices.LocalUser.SignOut(new VoxelBusters.NativePlugins.LocalUser.SignOutCompletion(OnGameServicesSignOutCompletedHandler));
    }

    private void OnGameServicesSignOutCompletedHandler(bool success, string errorMessage)
    {
    }

    /// <summary>
    /// Keeping the local save asks the backend to move the game-services ID to this player; replies
    /// go through the same handlers as registering an ID.
    /// </summary>
    private void OnPlayerChooseLocalHandler()
    {
        //Call master client when making linkage between local and remote
        string gameServicesID = NPBinding.GameServices.LocalUser.Identifier;

        BackendServiceCallManager.instance.UpdateGameServiceIDUser(gameServicesID, BaseGameController.instance.user.playerId, 

            (SoltaVex.ThirdParty.LitJson.JsonData jsonData) =>
            {
                OnAddGameServiceIdResponseHandler(jsonData);
            },

            (BackendError backendError) =>
            {
                OnAddGameServiceIdBackendErrorHandler(backendError);
            }
        );
    }

    /// <summary>
    /// Static entry point: when a user is already signed in the callback runs at once with true and
    /// an empty message; otherwise NPBinding authenticates.
    /// </summary>
    public static void AuthenticateWithGameServices(VoxelBusters.NativePlugins.LocalUser.AuthenticationCompletion onCompletion)
    {
        if (instance.IsPlayerAuthenticated())
        {
            onCompletion(true, string.Empty);
        }
        else
        {
            NPBinding.GameServices.LocalUser.Authenticate(onCompletion);
        }
    }

    /// <summary>
    /// A link code holds letters only (the link dialog strips the rest); any non-empty code may be
    /// sent, and the server decides whether it is accepted.
    /// </summary>
    public static bool CheckLinkCodeValidity(string linkCode)
    {
        // Returns false for null or empty and true for any other string, whatever its characters.
        return !string.IsNullOrEmpty(linkCode);
    }
}
