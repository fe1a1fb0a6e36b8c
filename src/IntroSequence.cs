using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays the IntroSequenceData steps in order. Each Next tap unloads the current step and plays the
/// following one. isFinished turns true after a tap on the last step.
/// </summary>
public class IntroSequence : MonoBehaviour
{
    #region Inspector

    [SerializeField] private GameObject _nextButtonContainer;
    [SerializeField] private RectTransform _nextButtonTransform;
    [SerializeField] private Transform _sequenceContainer;
    [SerializeField] private float _showNextButtonTime = 1f;
    [SerializeField] [WeakReference] private AssetReferenceIntroSequenceData[] _sequenceClips;
    [SerializeField] [Range(0f, 1f)] private float _continueButtonVolume = 1f;
    [SerializeField] [WeakReference] private AssetReferenceAudioClip _continueButtonSound;
    [SerializeField] private ShareButton _shareButton;

    [SerializeField] private List<int> _hideShareButtonOnSequence;

    #endregion
    /// <summary>
    /// Current sequence data being played
    /// </summary>
    [NonSerialized] private AssetReferenceIntroSequenceData _currentSequenceData;

    /// <summary>
    /// The holds the sound that is currently playing;
    /// </summary>
    private SoundKit.SKSound _lastSound;

    private int _sequenceIndex;
    private bool _isFinished;

    /// <summary>
    /// Switch Stack that controls the visibility of the continue button.
    /// </summary>
    private SwitchStack _nextButtonSwitch;

    public bool isFinished
    {
        get
        {
            return _isFinished;
        }
    }

    // Unity Callbacks --------------------------------------
    private void Awake()
    {
        // The intro survives scene loads, so it stays alive until it is destroyed explicitly.
        DontDestroyOnLoad(gameObject);
        Button nextButton = _nextButtonContainer.GetComponentInChildren<Button>();
        if (nextButton != null)
        {
            nextButton.onClick.AddListener(OnNextButtonClicked);
        }
        // Two holders hide the next button: this component during the reveal delay, and the share
        // button during a screenshot. The button shows only after each holder releases its own
        // hold.
        _nextButtonSwitch = new SwitchStack();
        _nextButtonSwitch.onSwitch += HandleNextButtonSwitchSwitched;
        SetNextButtonActive(false, this);
        SetShareButtonActive(true);
        
        // Fix for wrong aspect ratio on iPhoneX
        bool isIPhoneX = DeviceUtilities.IsIPhoneX();
        if (isIPhoneX)
        {
            var canvasScaler = GetComponent<CanvasScaler>();
            if (canvasScaler != null)
            {
                canvasScaler.referenceResolution = new Vector2(1125f, 2436f);
            }
        }
    }

    public void BeginSequence()
    {
        // Restarts from the first step.
        _sequenceIndex = 0;
        PlayNextSequence();
    }

    private void OnNextButtonClicked()
    {
        // Unloading comes before playing, so only one step's prefab exists at a time. After the
        // last step the container is left empty.
        UnloadCurrentSequence();
        if (_sequenceIndex < _sequenceClips.Length)
        {
            PlayNextSequence();
        }
        else
        {
            _isFinished = true;
        }

        AudioController.instance.PlaySound(_continueButtonSound.asset, _continueButtonVolume);
    }

    private void OnDestroy()
    {
        _nextButtonSwitch.onSwitch -= HandleNextButtonSwitchSwitched;
        _nextButtonSwitch = null;
    }

    private void Update()
    {
        // Escape, which Unity also reports for the Android back button, acts as Next only while
        // the button is visible. This way it obeys the same delay and screenshot hold.
        if (Input.GetKeyDown(KeyCode.Escape) &&
            _nextButtonContainer.activeSelf == true)
        {
            OnNextButtonClicked();
        }
    }

    private void PlayNextSequence()
    {
        if (_sequenceIndex < _sequenceClips.Length)
        {
            _currentSequenceData = _sequenceClips[_sequenceIndex];
            
            // The previous tap sound is passed in so the new step can stop it. The returned sound
            // becomes the one the next step stops.
            SoundKit.SKSound sound = _currentSequenceData.asset.Execute(_lastSound, _sequenceContainer, _nextButtonTransform);
            _lastSound = sound;
            SetNextButtonActive(false, this);
            // Hides the button now and reveals it after _showNextButtonTime seconds.
            StartCoroutine(ActivateNextButton());
            // The check uses the index before the increment, so _hideShareButtonOnSequence holds
            // zero-based step indices. Example: {0, 2} hides sharing on the first and third steps.
            SetShareButtonActive(!_hideShareButtonOnSequence.Contains(_sequenceIndex));

            _sequenceIndex++;
            
        }
    }

    private void UnloadCurrentSequence()
    {
        if (_currentSequenceData != null)
        {
            // The prefab instance is destroyed before UnloadUnusedAssets. Otherwise its assets
            // would still count as in use and would not be freed.
            _currentSequenceData.asset.Unload();
            _currentSequenceData.Unload();
            Resources.UnloadUnusedAssets();
        }
        _currentSequenceData = null;
    }

    private IEnumerator ActivateNextButton()
    {
        yield return new WaitForSeconds(_showNextButtonTime);
        SetNextButtonActive(true, this);
    }

    /// <summary>
    /// When the switch stack on or off state changes we want to make sure that we update the
    /// visibility of the next button. This method is registered to the onSwitch event in the Awake method.
    /// </summary>
    private void HandleNextButtonSwitchSwitched(SwitchStack stack, bool value)
    {
        _nextButtonContainer.SetActive(_nextButtonSwitch.Off);
    }

    /// <summary>
    /// Allows you to manage the next button being active through the owner of the 
    /// switch stack system. When passing true the requester releases its hold so the next button can show.
    /// When passing false the requester hides the next button.
    /// </summary>
    /// <param name="state">State.</param>
    /// <param name="requester">Requester.</param>
    private void SetNextButtonActive(bool state, System.Object requester)
    {
        if (state)
        {
            _nextButtonSwitch.SwitchOff(requester);
        }
        else
        {
            _nextButtonSwitch.SwitchOn(requester);
        }
    }


    public void SetShareButtonActive(bool state)
    {
        if (_shareButton != null)
        {
            _shareButton.gameObject.SetActive(state);
            // Handlers are removed first so they are registered at most once however often this
            // runs. A hidden share button keeps none, so its screenshot events cannot hold the
            // next button.
            _shareButton.OnBeforeScreenshot -= HandleBeforeScreenshot;
            _shareButton.OnAfterScreenshot -= HandleAfterScreenshot;

            if (state)
            {
                _shareButton.OnBeforeScreenshot += HandleBeforeScreenshot;
                _shareButton.OnAfterScreenshot += HandleAfterScreenshot;
            }
        }
    }

    private void HandleBeforeScreenshot()
    {
        // The share button is the requester, so its hold and release never touch the reveal-delay
        // hold owned by this component.
        SetNextButtonActive(false, _shareButton);
    }

    private void HandleAfterScreenshot()
    {
        SetNextButtonActive(true, _shareButton);
    }
}
