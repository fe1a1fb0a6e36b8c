/*
 * Counts consecutive failed saves reported by the static User.OnSaveDataComplete event, and once
 * _numOfAttemptsBeforeFail is reached, asks ScreenManager for a BasicDialog showing a
 * connection-lost message; the next successful save closes that dialog and clears the overlay and
 * tap blocker. The object persists across scene loads, destroys itself on reset, and in OnDestroy
 * closes any open dialog and unsubscribes from the event.
 */
using UnityEngine;
using UnityEngine.UI;

using SoltaVex.GenericStore;

public class FBConnectionChecker : MonoBehaviour, IResettable
{
    #region Private Fields

    private BasicDialog _dialog = null;

    /// <summary>
    /// Consecutive failures since the last success; any successful save sets it back to zero.
    /// </summary>
    private int _numOfAttempts = 0;

    #endregion

    #region Inspectable Fields

    [SerializeField]
    private int _numOfAttemptsBeforeFail = 2;

    #endregion

    #region Unity Methods

    private void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        this.RegisterForReset();
    }

    void IResettable.Reset()
    {
        Destroy(gameObject);
    }

    private void OnDestroy()
    {
        if( _dialog != null )
        {
            _dialog.Close();
            _dialog = null;
        }

        // Pairs with the subscription in Start so the static event stops calling this destroyed
        // component.
        User.OnSaveDataComplete -= HandleSaveDataComplete;
    }

    private void Start()
    {
        User.OnSaveDataComplete += HandleSaveDataComplete;
    }

    #endregion

    #region Event Handling

    private void HandleSaveDataComplete(GSError error, StoreServiceType serviceType)
    {
        bool isConnected = true;

        if(error == null)
        {
            _numOfAttempts = 0;
        }
        else
        {
            _numOfAttempts++;
            // With the default of 2, the first failure leaves isConnected true, the second sets it
            // false, and later failures keep reporting false with the count held at 2.
            if(_numOfAttempts >= _numOfAttemptsBeforeFail)
            {
                isConnected = false;

                _numOfAttempts = _numOfAttemptsBeforeFail; // Do this so it stops counting
            }
        }

        HandleConnectionStatusChanged(isConnected);
    }

    private void HandleConnectionStatusChanged( bool isConnected )
    {
        if( isConnected == false )
        {
            // We have a connection problem
            if( _dialog != null ) // If we already have a dialog, no action is necessary
            {
                return;
            }
            else
            {
                // When the screen manager or data is not ready nothing is shown, and _dialog stays
                // null, so the next failure tries again.
                if(ScreenManager.instance != null && DataManager.instance.isInitialized )
                {
                    ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, HandleShowDialog);
                }
            }
        }
        else
        {
            // We have connection again
            if( _dialog != null ) // Need to hide the dialog
            {
                _dialog.Close();
                Destroy( _dialog.gameObject );
                _dialog = null;

                // We must be at single dialog depth. We hide the overlay as well
                if( ScreenManager.instance != null )
                {
                    ScreenManager.instance.HideOverlay();
                    ScreenManager.instance.ToggleTapBlocker(false);
                }
            } 
        }
    }

    private void HandleShowDialog(BasicDialog dialog)
    {
        _dialog = dialog;

        _dialog.Initialize(UILocalizationSettings.main.ConnectionLostTitle,
                           UILocalizationSettings.main.ConnectionLostMessage,
                           null, null, null, true, true);

        // Hides the first Button found under the dialog so the player cannot dismiss it; closing
        // is left to a later successful save or OnDestroy.
        _dialog.GetComponentInChildren<Button>().gameObject.SetActive(false);

        ScreenManager.instance.ToggleTapBlocker(true);
    }

    #endregion
}
