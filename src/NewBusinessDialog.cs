/*
 * Shows a newly obtained business's icon and name and can be dismissed only after an external
 * animation callback. Setup must run first: it creates the SwitchStack that drives the continue
 * button and hooks the share button's screenshot events, which OnDestroy unhooks.
 * HandleAnimationComplete enables taps and asks for the continue button to be shown. After that, a
 * tap or back press invokes the caller's callback and closes the dialog.
 */
using System;
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewBusinessDialog : DialogBase
{
    [SerializeField]
    Image _businessIcon;

    [SerializeField]
    TextMeshProUGUI _businessName;

    [SerializeField]
    GameObject _continueButton;

    [SerializeField]
    private ShareButton _shareButton;

    bool _tapsAllowed;

    /// <summary>
    /// Controls the continue button's visibility: the onSwitch handler sets the button active to
    /// match Off, and every request passes a requester object.
    /// </summary>
    SoltaVex.Core.SwitchStack _continueButtonSwitch;

    Action _onAnimationComplete;

    public void Setup(Business _business, Action onAnimationComplete)
    {
        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);

        ScreenManager.instance.keepOverlayActive = true;

        base.AllowBackButtonDuringPlotPoints(0.25f);

        _onAnimationComplete = onAnimationComplete;

        _businessIcon.sprite = _business.businessData.iconSprite;

        _businessName.text = _business.businessData.displayName;

        // The button starts hidden by the dialog's own request; HandleAnimationComplete later
        // makes the opposite request with the same requester, this.
        _continueButtonSwitch = new SoltaVex.Core.SwitchStack(false);
        _continueButtonSwitch.onSwitch += HandleContinueButtonSwitchSwitched;
        SetContinueButtonActive(false, this);

        if (_shareButton != null)
        {
            _shareButton.OnBeforeScreenshot += HandleBeforeScreenshot;
            _shareButton.OnAfterScreenshot += HandleAfterScreenshot;
        }
    }

    /// <summary>
    /// Hides the share and continue buttons between the share button's before- and after-screenshot
    /// events, passing the share button as a requester separate from the dialog.
    /// </summary>
    void HandleBeforeScreenshot()
    {
        _shareButton.gameObject.SetActive(false);
        SetContinueButtonActive(false, _shareButton);
    }

    void HandleAfterScreenshot()
    {
        SetContinueButtonActive(true, _shareButton);
        _shareButton.gameObject.SetActive(true);
    }

    void HandleContinueButtonSwitchSwitched(SoltaVex.Core.SwitchStack stack, bool value)
    {
        if (_continueButton != null)
        {
            _continueButton.SetActive(_continueButtonSwitch.Off);
        }
    }

    /// <summary>
    /// The mapping is inverted: showing calls SwitchOff and hiding calls SwitchOn. Requests are
    /// dropped when no continue button is assigned.
    /// </summary>
    public void SetContinueButtonActive(bool state, object requester)
    {
        if (_continueButton != null)
        {
            if (state)
            {
                _continueButtonSwitch.SwitchOff(requester);
            }
            else
            {
                _continueButtonSwitch.SwitchOn(requester);
            }
        }
    }

    #region Animation Callbacks
    public void HandleAnimationComplete()
    {
        _tapsAllowed = true;
        SetContinueButtonActive(true, this);
    }
    #endregion Animation Callbacks

    protected override void HandleBackButtonPressed()
    {
        HandleTap();
    }

    #region UI Callbacks
    public void HandleTap()
    {
        // Stays false until HandleAnimationComplete runs, so taps and back presses before then are
        // ignored.
        if (_tapsAllowed)
        {
            if (_onAnimationComplete != null)
            {
                _onAnimationComplete();
            }
            Close();    
        }
    }
    #endregion UI Callbacks

    void OnDestroy()
    {
        _continueButtonSwitch.onSwitch -= HandleContinueButtonSwitchSwitched;
        if (_shareButton != null)
        {
            _shareButton.OnBeforeScreenshot -= HandleBeforeScreenshot;
            _shareButton.OnAfterScreenshot -= HandleAfterScreenshot;
        }
    }
}
