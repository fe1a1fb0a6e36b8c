/*
 * Fills a container with one business card per business and keeps the cards for later screen-enter
 * calls and lookups. The inspector flag picks the set: either the current season's active
 * businesses, or every known business that is not active this season. Setup appends without
 * removing earlier cards, so Clear has to run before the list is built again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BusinessUpgradeList : MonoBehaviour
{
    [SerializeField] GameObject _businessUpgradePrefab;
    [SerializeField] Transform _businessUpgradeContainer;

    [SerializeField] bool _showActiveBusinesses = false;
    private List<BusinessUpgradePanelItem> _panelItems = new List<BusinessUpgradePanelItem>();

    public void Setup(Action<Business> callback)
    {
        var dataToShow = new List<BusinessData>();
        // True lists the season's active businesses in their season order; false walks
        // DataManager's full list and skips the active ones.
        if (_showActiveBusinesses)
        {
            foreach (var activeBusiness in SeasonService.instance.currentSeasonData.activeBusinesses)
            {
                dataToShow.Add(activeBusiness.businessData);
            }
        }
        else
        {
            foreach (var businessData in DataManager.instance.allBusinessDatas)
            {
                if (!SeasonService.instance.currentSeasonData.IsBusinessActive(businessData))
                {
                    dataToShow.Add(businessData);
                }
            }
        }


        foreach (var businessData in dataToShow)
        {
            var newBusinessItem = Instantiate(_businessUpgradePrefab).GetComponent<BusinessUpgradePanelItem>();
            newBusinessItem.Setup(UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, businessData), callback);
            // Passing false keeps the prefab's local layout instead of its world position when it
            // is placed under the container.
            newBusinessItem.transform.SetParent(_businessUpgradeContainer, false);
            _panelItems.Add(newBusinessItem);
        }
    }

    public void Clear()
    {
        while (_businessUpgradeContainer.childCount > 0)
        {
            var child = _businessUpgradeContainer.GetChild(0).gameObject;
            // Destroy only takes effect at the end of the frame, so the child is detached first;
            // otherwise childCount would never drop and this loop would not end.
            child.transform.SetParent(null);
            Destroy(child);
        }
        _panelItems.Clear();
    }

    public void OnScreenEnter()
    {
        foreach (var panelItem in _panelItems)
        {
            panelItem.OnScreenEnter();
        }
    }

    public BusinessUpgradePanelItem GetBusinessPanelItemFromBusinessData(BusinessData businessData)
    {
        // Scans the container's children in order, returns the first card whose business uses this
        // same data object, and returns null if none matches.
        foreach (Transform child in _businessUpgradeContainer)
        {
            var panelItem = child.gameObject.GetComponent("BusinessUpgradePanelItem") as BusinessUpgradePanelItem;
            if (panelItem != null && panelItem.business.businessData == businessData)
            {
                return panelItem;
            }
        }

        return null;
    }
}
