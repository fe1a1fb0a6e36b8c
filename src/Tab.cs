/*
 * A Toggle-based tab that fades a selected-state overlay with the toggle value and shows a badge
 * image when a per-type check passes. Initialize needs the badge notification service to exist: it
 * hides the badge, subscribes to affordable-item changes and picks the check, which only the
 * Unlock type has. The check reruns on enable and on each notification; OnDestroy unsubscribes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class Tab : Toggle
{
    public TabType tabType;
    public Image notificationImage;
    public GameObject selectedState;

    private Func<bool> _checkFunc;

    public enum TabType
    {
        None,
        Jail,
        AutoBiz,
        Unlock,
        CashUpgrades,
        CoinUpgrades
    }

    protected override void Awake()
    {
        base.Awake();
        onValueChanged.AddListener(HandleValueChanged);
    }

    ~Tab()
    {
        onValueChanged.RemoveListener(HandleValueChanged);
    }

    protected override void OnDestroy()
    {
        if (BadgeNotificationService.instance != null)
        {
            BadgeNotificationService.instance.OnAffordableItemChanged -= AffordableItemChanged;
        }
        base.OnDestroy();
    }

    public void Initialize()
    {
        notificationImage.enabled = false;
        BadgeNotificationService.instance.OnAffordableItemChanged += AffordableItemChanged;
        switch (tabType)
        {
            case TabType.Unlock:
            {
                _checkFunc = CheckBreakpoints;
                break;
            }
            default:
            {
                break;
            }
        }

        // Applies the current toggle value once so the overlay matches before any change event.
        HandleValueChanged(isOn);
    }

    private void HandleValueChanged(bool toggleIsOn)
    {
        if (selectedState != null)
        {
            // Needs a CanvasGroup on the selected-state object; alpha hides it without
            // deactivating it.
            selectedState.GetComponent<CanvasGroup>().alpha = toggleIsOn ? 1 : 0;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        Check();
    }

    private void Check()
    {
        // Does nothing until Initialize sets a check and the service is set up, leaving the badge
        // as it was.
        if (BadgeNotificationService.instance != null &&
            BadgeNotificationService.instance.isSetup &&
            _checkFunc != null)
        {
            notificationImage.enabled = _checkFunc.Invoke();
        }
    }

    private bool CheckBreakpoints()
    {
        return BadgeNotificationService.instance.HasBreakpoints;
    }

    private void AffordableItemChanged()
    {
        Check();
    }
}
