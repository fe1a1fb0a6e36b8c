using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The camera crew that LiquorAdController places on a business tile while a liquor video ad can
/// be watched. Tapping it asks the controller to offer the ad.
/// </summary>
public class LiquorAdCameraCrew : MonoBehaviour
{
    [SerializeField]
    private Button _button;

    private Action _onPressed;

    private void Awake()
    {
        if (_button != null)
        {
            _button.onClick.AddListener(HandlePressed);
        }
    }

    private void OnDestroy()
    {
        if (_button != null)
        {
            _button.onClick.RemoveListener(HandlePressed);
        }
    }

    public void Setup(Action onPressed)
    {
        _onPressed = onPressed;
    }

    public void HandlePressed()
    {
        if (_onPressed != null)
        {
            _onPressed();
        }
    }
}
