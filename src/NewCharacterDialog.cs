/*
 * Presents a newly obtained character with its upper-cased name, a model prefab placed in a
 * container and a background chosen by rarity. Setup is virtual, so subclasses can call it and
 * then fill extra panels. Taps and the continue button stay disabled until HandleAnimationComplete
 * calls ShowContinueButton, for example from NewCharacterPresentationBehaviour when its animator
 * state exits. After that, a tap or back press runs the callback and closes the dialog.
 */
using System;
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewCharacterDialog : DialogBase
{
    [Header("NewCharacterDialog Settings")]
    [SerializeField]
    TextMeshProUGUI _characterName;

    [SerializeField]
    Image _background;

    [SerializeField]
    Transform _characterContainer;

    [SerializeField]
    Sprite _commonBacking;

    [SerializeField]
    Sprite _rareBacking;

    [SerializeField]
    Sprite _epicBacking;

    [SerializeField]
    Sprite _legendaryBacking;

    [SerializeField]
    GameObject _continueButton;

    [SerializeField]
    ShareButton _shareButton;

    /// <summary>
    /// Protected so subclasses can read the character once base Setup has assigned it.
    /// </summary>
    protected Character _character;

    Action _onAnimationComplete;

    bool _tapsAllowed;

    /// <summary>
    /// Drives the continue button: the onSwitch handler sets it active to match Off, and the dialog
    /// and share button pass themselves as different requesters.
    /// </summary>
    SoltaVex.Core.SwitchStack _continueButtonSwitch;

    public virtual void Setup(Character character, Action onAnimationComplete)
    {
        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);

        _character = character;

        _onAnimationComplete = onAnimationComplete;

        _characterName.text = character.characterData.displayName.ToUpper();

        CostumeDisplay.AddAndScalePrefabToTransform(_character.characterData.newCharacterPrefab, _characterContainer);

        // Reset here, so taps wait for the next HandleAnimationComplete even if Setup runs again
        // on this instance.
        _tapsAllowed = false;

        base.AllowBackButtonDuringPlotPoints(0.25f);

        _continueButtonSwitch = new SoltaVex.Core.SwitchStack(false);
        _continueButtonSwitch.onSwitch += HandleContinueButtonSwitchSwitched;
        SetContinueButtonActive(false, this);

        if (_shareButton != null)
        {
            _shareButton.OnBeforeScreenshot += HandleBeforeScreenshot;
            _shareButton.OnAfterScreenshot += HandleAfterScreenshot;
        }

        // Rarities other than these four leave the background's existing sprite in place.
        switch (_character.GetRarity())
        {
            case ItemRarity.Common:
                {
                    _background.sprite = _commonBacking;
                }
                break;
            case ItemRarity.Rare:
                {
                    _background.sprite = _rareBacking;
                }
                break;
            case ItemRarity.Epic:
                {
                    _background.sprite = _epicBacking;
                }
                break;
            case ItemRarity.Legendary:
                {
                    _background.sprite = _legendaryBacking;
                }
                break;
        }
    }

    /// <summary>
    /// Hides the share and continue buttons from the screenshot's before event until its after
    /// event, tagging the continue request with the share button.
    /// </summary>
    void HandleBeforeScreenshot()
    {
        _shareButton.gameObject.SetActive(false);
        SetContinueButtonActive(false, _shareButton);
    }

    void HandleAfterScreenshot()
    {
        _shareButton.gameObject.SetActive(true);
        SetContinueButtonActive(true, _shareButton);
    }

    void HandleContinueButtonSwitchSwitched(SoltaVex.Core.SwitchStack stack, bool value)
    {
        if (_continueButton != null)
        {
            _continueButton.SetActive(_continueButtonSwitch.Off);
        }
    }

    /// <summary>
    /// Showing maps to SwitchOff and hiding to SwitchOn; with no continue button assigned, requests
    /// are dropped.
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
        ShowContinueButton();
    }
    #endregion Animation Callbacks

    /// <summary>
    /// Protected, so subclasses can enable taps and the continue button without the animation
    /// callback.
    /// </summary>
    protected void ShowContinueButton()
    {
        _tapsAllowed = true;

        SetContinueButtonActive(true, this);
    }

    protected override void HandleBackButtonPressed()
    {
        HandleTap();
    }

    #region UI Callbacks
    /// <summary>
    /// Ignored until ShowContinueButton has set _tapsAllowed; the callback, if there is one, runs
    /// before Close.
    /// </summary>
    public void HandleTap()
    {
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
