using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Debug view to force ad mediation errors and ad availability states
/// </summary>
#if !RELEASE_BUILD
public class AdMediationDebugView : MonoBehaviour
{
    #region Inspector

    [SerializeField]
    private Dropdown _errorsDropDown = null;

    [SerializeField]
    private Toggle _forceErrorToggle = null;

    [SerializeField]
    private Toggle _forceNoAdsAvailableToggle = null;

    [SerializeField]
    private Toggle _forceAdTimeoutErrorToggle = null;

    #endregion

    #region Private variables

    private List<AdMediation.AdMediationError> _dropDownData = null;

    #endregion

    private void Start()
    {
        _dropDownData = new List<AdMediation.AdMediationError>();

        List<Dropdown.OptionData> controlerOptions = new List<Dropdown.OptionData>();
        
        //  Add each of the rewardable errors
        foreach (AdMediationConfigurationData.RewardableAdMediationError error in DataManager.instance.adMediationConfigurationData.adMediationErrorsToReward)
        {
            _dropDownData.Add(error.error);
            controlerOptions.Add(new Dropdown.OptionData(error.ToString()));
        }
                            
        _errorsDropDown.AddOptions(controlerOptions);

        for (int i = 0; i < _dropDownData.Count; ++i)
        {
            var handler = _dropDownData[i];
            if (handler == AdMediation.DEBUG_ERROR)
            {
                _errorsDropDown.value = i;
                break;
            }
        }

        _forceErrorToggle.onValueChanged.AddListener(OnForceErrorToggleValueChanged);
        _forceErrorToggle.isOn = AdMediation.FORCE_DEBUG_ERRORS;

        _forceNoAdsAvailableToggle.onValueChanged.AddListener(OnForceNoAdsToggleValueChanged);
        _forceNoAdsAvailableToggle.isOn = AdMediation.FORCE_NO_ADS_AVAILABLE;

        _forceAdTimeoutErrorToggle.isOn = AdMediation.FORCE_AD_TIMEOUT;
        _forceAdTimeoutErrorToggle.onValueChanged.AddListener(OnForceAdTimeoutToggleValueChanged);

        _errorsDropDown.onValueChanged.AddListener(OnDropdownValueChanged);

        RefreshViewState();
    }

    private void RefreshViewState()
    {
        bool interactable = !AdMediation.FORCE_NO_ADS_AVAILABLE && !AdMediation.FORCE_AD_TIMEOUT;
        _errorsDropDown.interactable = interactable;
        _forceErrorToggle.interactable = interactable;

        _forceAdTimeoutErrorToggle.interactable = !AdMediation.FORCE_NO_ADS_AVAILABLE;
    }

    private void OnDropdownValueChanged(int value)
    {
        if (AdMediation.FORCE_DEBUG_ERRORS)
        {
            var handler = _dropDownData[value];
            AdMediation.EnableForceDebugErrors(handler);
        }
    }

    private void OnForceErrorToggleValueChanged(bool value)
    {
        if (value)
        {
            var handler = _dropDownData[_errorsDropDown.value];
            AdMediation.EnableForceDebugErrors(handler);
        }
        else
        {
            AdMediation.DisabledForceDebugErrors();
        }

        RefreshViewState();
    }

    private void OnForceNoAdsToggleValueChanged(bool value)
    {
        AdMediation.FORCE_NO_ADS_AVAILABLE = value;
        RefreshViewState();
    }

    private void OnForceAdTimeoutToggleValueChanged(bool value)
    {
        AdMediation.FORCE_AD_TIMEOUT = value;
        RefreshViewState();
    }
}
#endif
