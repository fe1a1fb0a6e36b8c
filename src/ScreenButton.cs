using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.Core;

/// <summary>
/// A button that allows for changing between screens, notifying the hud for the animation, as well as showing notifications.
/// </summary>
public class ScreenButton : MonoBehaviour, ILootTarget, IDuplicatable
{
    #region Editor
    [SerializeField]
    Image _buttonImage;
    [SerializeField]
    Sprite _normalSprite;
    [SerializeField]
    Sprite _selectedSprite;
    [SerializeField]
    Sprite _disabledSprite;
    [SerializeField]
    Image _notificationImage;
    [SerializeField]
    ScreenID _screen;
    [SerializeField]
    RectTransform _lootTarget;
    [SerializeField]
    TextMeshProUGUI _bubbleText;
    [SerializeField]
    Animator _bubbleAnimator;
    #endregion

    #region Properties
    public ScreenID screen
    {
        get
        {
            return _screen;
        }
    }
    #endregion

    //Private
    ScaleTransitionUI _scaleUI;
    Button _button;
    bool _interactable = true;

    /// <summary>
    /// Unity Awake event. Set variables.
    /// </summary>
    protected void Awake()
    {
        // The badge starts hidden until CheckNotifications or ActivateNotification turns it on.
        _notificationImage.gameObject.SetActive(false);
        _button = GetComponent<Button>();
        _button.onClick.AddListener(OnButtonClicked);
        _scaleUI = GetComponentInChildren<ScaleTransitionUI>();
    }

    /// <summary>
    /// Unity Start event. Ensure the game controller is initialized.
    /// </summary>
    IEnumerator Start()
    {
        _bubbleAnimator.SetTrigger("Idle");
        // Subscriptions and the first unlock check wait until the game controller reports it is
        // initialized.
        yield return new WaitUntil(() => BaseGameController.instance != null && BaseGameController.instance.isInitialized == true);
        GoalService.instance.onGoalCompleted += OnGoalCompleted;
        UserData.current.onAscensionStarted += OnUserAscension;
        // A null target just evaluates the lock state once at start.
        OnGoalCompleted(null);
    }

    /// <summary>
    /// Unity OnDestroy event. Unsubscribe from the goal and ascension events so we aren't holding onto a dead reference.
    /// </summary>
    void OnDestroy()
    {
        if (GoalService.instance != null)
        {
            GoalService.instance.onGoalCompleted -= OnGoalCompleted;
        }
        if (UserData.current != null)
        {
            UserData.current.onAscensionStarted -= OnUserAscension;
        }
        _lootTarget = null;
    }

    /// <summary>
    /// Button clicked. Notifiy the ScreenManager of our new screen.
    /// </summary>
    void OnButtonClicked()
    {
        if(_interactable)
        {
            // Clicks are ignored while a goal plot point is pending or an async dialog is loading.
            if(GoalService.instance.goalPlotPointPending == false && ScreenManager.instance.isLoadingAsyncDialog == false)
            {
                // Pressing the button for the screen already shown returns to the map. The sound
                // plays only when opening a screen.
                if(ScreenManager.instance.currentScreenID == _screen)
                {
                    //Return to the map
                    ScreenManager.instance.ShowScreen(ScreenID.Map);
                }
                else
                {
                    SoltaVex.Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1.0f);
                    ScreenManager.instance.ShowScreen(_screen);
                }
            }
        }
        else
        {
            // On a locked button the press plays the unlock hint instead. It is not restarted
            // while layer 0 is already in Notify.
            if(_bubbleAnimator.GetCurrentAnimatorStateInfo(0).IsName("Notify") == false)
            {
                _bubbleAnimator.SetTrigger("Notify");
            }
        }
       
    }

    /// <summary>
    /// Subscribe to the BadgeNotificationService.
    /// </summary>
    public void Subscribe()
    {
        BadgeNotificationService.instance.OnAffordableItemChanged += AffordableItemChanged;
        CheckNotifications();
    }

    /// <summary>
    /// Unsubscribe from the BadgeNotificationService.
    /// </summary>
    public void Unsubscribe()
    {
        if (BadgeNotificationService.instance != null)
        {
            BadgeNotificationService.instance.OnAffordableItemChanged -= AffordableItemChanged;
        }
    }

    /// <summary>
    /// Handle the new affordable item.
    /// </summary>
    void AffordableItemChanged()
    {
        CheckNotifications();
    }

    /// <summary>
    /// Check to see if the current notifications contain this button's screen.
    /// </summary>
    void CheckNotifications()
    {
        // Only these three screens take badges from the service. For any other screen the badge is
        // left as it is. A badge needs the button to be interactable.
        if (_screen == ScreenID.BusinessUpgrade)
        {
            _notificationImage.gameObject.SetActive(BadgeNotificationService.instance.IsNotificationRegisteredForBusinessUpgradeScreen && _interactable);
        }
        else if (_screen == ScreenID.Character)
        {
            _notificationImage.gameObject.SetActive(BadgeNotificationService.instance.IsNotificationRegisteredForCharacterScreen && _interactable);
        }
        else if (_screen == ScreenID.Store)
        {
            _notificationImage.gameObject.SetActive(BadgeNotificationService.instance.IsNotificationRegisteredForStore && _interactable);
        }
    }

    public void ConditionalEnable()
    {
        // Unlike OnGoalCompleted, this leaves the hint bubble text untouched.
        _interactable = DataManager.instance.coreConfigurationData.CanHudButtonBeEnabled(_screen);
        if(_interactable)
        {
            _buttonImage.sprite = _normalSprite;
        }
        else
        {
            _buttonImage.sprite = _disabledSprite;
        }
    }

    /// <summary>
    /// Ignores config. The button stays locked until ConditionalEnable, a goal completion or an
    /// ascension recomputes it.
    /// </summary>
    public void UnconditionalDisable()
    {
        _interactable = false;
        _buttonImage.sprite = _disabledSprite;
    }

    void OnGoalCompleted(GoalTargetData targetData)
    {
        _interactable = DataManager.instance.coreConfigurationData.CanHudButtonBeEnabled(_screen);
        if (_interactable)
        {
            _buttonImage.sprite = _normalSprite;
        }
        else
        {
            _buttonImage.sprite = _disabledSprite;
            int unlockSeason = DataManager.instance.coreConfigurationData.GetHudButtonUnlockSeason(_screen);
            string localization = DataManager.instance.uiLocalizationSettings.hudButtonUnlockMessage.GetLocalized();
            // The season is shown one-based: unlock season 2 displays as 3. The localized message
            // takes it as {0}.
            _bubbleText.text = string.Format(localization, (unlockSeason + 1));
        }
    }

    /// <summary>
    /// Ascension recomputes the lock state the same way a goal completion does.
    /// </summary>
    void OnUserAscension()
    {
        OnGoalCompleted(null);
    }

    /// <summary>
    /// Shrink the button from the larger to the smaller version.
    /// </summary>
    public void Shrink(ScreenID screenID)
    {
        // Shrink and Grow act only for this button's screen and only when it is interactable, so a
        // locked button keeps its disabled sprite.
        if(screenID == _screen && _interactable)
        {
            _buttonImage.sprite = _normalSprite;
            _scaleUI.Shrink();
        }
    }

    /// <summary>
    /// Grow the button to the larger version.
    /// </summary>
    public void Grow(ScreenID screenID)
    {
        if(screenID == _screen && _interactable)
        {
            _buttonImage.sprite = _selectedSprite;
            _scaleUI.Grow();
        }
    }

    /// <summary>
    /// Activate the notification. Use this one for other services.
    /// </summary>
    public void ActivateNotification(ScreenID screenId)
    {
        // Ignored while locked. DeactivateNotification has no such check, so a badge can always be
        // cleared.
        if(screenId == _screen && _interactable)
        {
            _notificationImage.gameObject.SetActive(true);
        }
    }

    public void DeactivateNotification(ScreenID screenId)
    {
        if (screenId == _screen)
        {
            _notificationImage.gameObject.SetActive(false);
        }
    }

    public Rect GetLootTargetWorldRect()
    {
        return _lootTarget.GetWorldRect();
    }

    public void OnCollectableItemSpawned() { }

    public void DidCollect()
    {

    }

    public bool IsReadyToDuplicate()
    {
        return true;
    }

    public GameObject CreateVisualDuplicate()
    {
        // A full clone of this GameObject and its components, created without a parent.
        GameObject duplicate = Instantiate(gameObject);
        return duplicate;
    }
}
