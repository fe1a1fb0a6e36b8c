/*
 * Wraps ListBase so that a business-upgrade callback is stored before item setup is handed to the
 * base Initialize. Visible items are passed on to the base handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Endgame;
using UnityEngine;
using UnityEngine.UI;

public class BusinessUpgradeScreenList : ListBase
{
    Action<Business> _upgradePurchaseCallback;

    public void Initialize<T> ( Action<Business> upgradePurchaseCallback, IEnumerable<T> data, GameObject panelPrefab, bool maintainScrollPosition = false )
    {
        // Stored before base.Initialize runs, so the callback is already set while the base class
        // builds the items.
        _upgradePurchaseCallback = upgradePurchaseCallback;
        base.Initialize<T>(data, panelPrefab, maintainScrollPosition );
    }



    protected override void OnItemBecameVisible( ListViewItem item )
    {
        var businessUpgradeListPanelItemButton = item.ItemButtonInHierarchy as ListViewItemButtonBase;
        var panelItem = businessUpgradeListPanelItemButton.listItem;
        base.OnItemBecameVisible(item);
    }
}
