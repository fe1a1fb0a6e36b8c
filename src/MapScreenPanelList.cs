/*
 * Spawns one MapPanelItem per business under a container, tracks them and answers lookups over
 * them. Setup clears earlier items, then walks the businesses from first to last. It picks a panel
 * type (top business, end for the final business, or normal) and an orientation that alternates by
 * index. AddMapItem instantiates the matching prefab, makes it the first sibling and calls its
 * Setup with the owning MapScreen. The other methods iterate the tracked list in business order to
 * forward screen-enter and animation settings, or to find panels by business, index or character.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapScreenPanelList : MonoBehaviour {
    // Constants
    public const int PANEL_TYPE_NORMAL = 0;
    public const int PANEL_TYPE_END = 1;
    public const int PANEL_TYPE_TOP_BUSINESS = 2;

    [SerializeField] MapScreen _mapScreen;
	[SerializeField] Transform _mapBusinessContainer;

    // Variables
    MapPanelPrefabList _mapPanelItemPrefabList;
    MapPanelPrefabList _mapPanelItemEndPrefabList;
    List<MapPanelItem> _mapPanelList = new List<MapPanelItem>();

    /// <summary>
    /// Returns the live list, so callers see later Setup and Clear changes.
    /// </summary>
    public List<MapPanelItem> mapPanelList { get { return _mapPanelList; } }

    /// <summary>
    /// A null list returns before Clear, so any existing panels stay in place.
    /// </summary>
    public void Setup(List<BusinessData> businessList) {
        // check existence
        if (businessList == null)
            return;

        // Clean up
        Clear();

        // Assign Variables
        _mapPanelItemPrefabList = DataManager.instance.mapConfigurationData.mapPanelItemPrefabs;
        _mapPanelItemEndPrefabList = DataManager.instance.mapConfigurationData.mapPanelItemEndPrefabs;

        // go on and create
        for (int i = 0; i < businessList.Count; ++i) {
            int panelType = PANEL_TYPE_NORMAL;
            bool isTopBusiness = DataManager.instance.mapConfigurationData.IsTopBusiness(businessList[i]);
            if (isTopBusiness) {
                panelType = PANEL_TYPE_TOP_BUSINESS;
            }
            else if (i == businessList.Count - 1) {
                panelType = PANEL_TYPE_END;
            }
                
            // Even indices face right and odd ones face left: index 0 is Right, 1 is Left, 2 is
            // Right.
            MapPanelItem.BusinessOrientation businessOrientation =
                (i%2 == 0? MapPanelItem.BusinessOrientation.Right: MapPanelItem.BusinessOrientation.Left);
            AddMapItem(businessList[i], businessOrientation, panelType);
        }
    }

    public void OnScreenEnter(Business upgradedBusiness) {
        // Dequeue after Screen enter
        foreach (MapPanelItem item in _mapPanelList) {
            item.OnScreenEnter(upgradedBusiness);
        }
    }

    void AddMapItem(BusinessData businessData, MapPanelItem.BusinessOrientation orientation, int panelType) {
        GameObject prefabItem = null;

        // Fixed slots: top business uses end-list slot 3 for left and 2 for right; the end type
        // uses regular-list slot 1 for left and 0 for right.
        if (panelType == PANEL_TYPE_TOP_BUSINESS) {
            if (orientation == MapPanelItem.BusinessOrientation.Left)
                prefabItem = _mapPanelItemEndPrefabList.assetPrefabsList[3];
            else
                prefabItem = _mapPanelItemEndPrefabList.assetPrefabsList[2];
        }
        else if (panelType == PANEL_TYPE_END) {
            if (orientation == MapPanelItem.BusinessOrientation.Left)
                prefabItem = _mapPanelItemPrefabList.assetPrefabsList[1];
            else
                prefabItem = _mapPanelItemPrefabList.assetPrefabsList[0];
        }
        else {
            // Normal panels pick the regular prefab by the container's child count. Clear emptied
            // the container, so this count equals the panels already added in this Setup; for
            // example, the third business (two children so far) takes prefab 2.
            prefabItem = _mapPanelItemPrefabList.assetPrefabsList[_mapBusinessContainer.childCount];
        }

        // go on
        if (prefabItem != null) {
            // Create Actual Map Item
            GameObject item = Object.Instantiate(prefabItem);
            item.transform.SetParent(_mapBusinessContainer, false);
            // Each new item becomes the first sibling, so hierarchy order is the reverse of
            // business order, while _mapPanelList keeps business order.
            item.transform.SetAsFirstSibling();

            // Get Item Behaviour
            MapPanelItem mapItem = item.GetComponent<MapPanelItem>();

            // Setup
            mapItem.Setup(businessData, orientation, _mapScreen);

            // Keep Track of Item
            _mapPanelList.Add(mapItem);
        }        
    }

    /// <summary>
    /// Returns the first tracked panel whose businessData equals the argument, or null when none
    /// does.
    /// </summary>
    public MapPanelItem GetMapPanelItem(BusinessData businessData) {
        for (int i = 0; i < _mapPanelList.Count; ++i) {
            MapPanelItem mapItem = _mapPanelList[i];
            if (mapItem.businessData == businessData) {
                return mapItem;
            }
        }

        return null;
    }

    /// <summary>
    /// Same search as GetMapPanelItem: the first match in business order, or null.
    /// </summary>
    public MapPanelItem GetMapPanel(BusinessData businessData) {
        for (int i = 0; i < _mapPanelList.Count; ++i) {
            MapPanelItem mapPanel = _mapPanelList[i];

            // return the matched mapPanel
            if (mapPanel.businessData == businessData) {
                return mapPanel;
            }
        }

        return null;
    }

    public GameObject GetNthBusinessPanel(int index) {
        // The index follows business order from Setup, not sibling order; an index at or past the
        // count yields null.
        if (_mapPanelList.Count > index) {
            MapPanelItem businessPanel = _mapPanelList[index];
            return businessPanel.gameObject;
        }

        return null;
    }

    public void AllowUpgradeAnimsOnPanels(bool allowAnim) {
        for (int i = 0; i < _mapPanelList.Count; ++i) {
            MapPanelItem mapPanel = _mapPanelList[i];
            mapPanel.AllowUpgradeAnimation(allowAnim);
        }
    }

    /// <summary>
    /// Gathers the panels a character touches. That is every panel when the character affects all
    /// businesses. Otherwise it is panels whose business lists the character, or whose business is
    /// the character's upgrade target. An empty result means none matched.
    /// </summary>
    public List<MapPanelItem> GetMapPanelList(CharacterData characterData) {
        List<MapPanelItem> mapPanelItemList = new List<MapPanelItem>();

        // Search for Associated Panels
        for (int i = 0; i < _mapPanelList.Count; ++i) {
            MapPanelItem mapPanelItem = _mapPanelList[i];

            // Add target businesses as is
            if (characterData.affectAllBusinesses || mapPanelItem.businessData.associatedCharacters.Contains(characterData) ||
                (characterData.upgradeBusinessData != null && mapPanelItem.businessData == characterData.upgradeBusinessData)) {

                // store the list item
                mapPanelItemList.Add(mapPanelItem);
            }
        }

        return mapPanelItemList;
    }

    /// <summary>
    /// Empties the tracked list first, so lookups stop returning items that are about to be
    /// destroyed.
    /// </summary>
    public void Clear() {
        // Clear cached items list
        _mapPanelList.Clear();

        // remove previous business assets
        while (_mapBusinessContainer.childCount > 0) {
            GameObject go = _mapBusinessContainer.GetChild(0).gameObject;
            // Detach before Destroy: Destroy only takes effect at frame end, so without this
            // childCount would never drop and the loop would not end.
            go.transform.SetParent(null);
            Destroy(go);
        }
    }
}
