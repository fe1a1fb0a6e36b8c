/*
 * Holds the business passed to Setup and clears it in OnClosed before the base close handling
 * runs.
 */
using System;
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using C = System.Math;

public class RenovateRequirementsDialog : DialogBase
{
    [SerializeField] TextMeshProUGUI _title;
    [SerializeField] Image _cardSlot;

    Business _business;

    public void Setup( Business businessItem )
    {
        _business = businessItem;

        UpgradeCosts upgradeCosts = _business.GetUpgradeCosts();
    }

    protected override void OnClosed( DialogBase dialog )
    {
        _business = null;

        base.OnClosed( dialog );
    }

    public void HandleStoreButtonPressed()
    {
    }
}
