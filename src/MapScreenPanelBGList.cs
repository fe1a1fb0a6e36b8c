/*
 * Builds the background strip behind the map's business panels: one prefab instance per business,
 * chosen from configuration, parented under a container and kept in a list. Setup walks the
 * businesses from last to first. A top business always gets a fence end. The first non-top
 * business met on that walk gets a clean end when the last business is a top business, and a dirt
 * end otherwise. Every other business gets the regular prefab at its own index. Clear destroys the
 * container's children.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapScreenPanelBGList : MonoBehaviour {
    // Constants
    public const int PANEL_BG_END_DIRT_LEFT = 0;
    public const int PANEL_BG_END_DIRT_RIGHT = 1;
    public const int PANEL_BG_END_CLEAN_LEFT = 2;
    public const int PANEL_BG_END_CLEAN_RIGHT = 3;
    public const int PANEL_BG_END_FENCE_LEFT = 4;
    public const int PANEL_BG_END_FENCE_RIGHT = 5;

    [SerializeField] Transform _mapBGContainer;

    // Variables
    MapPanelPrefabList _mapPanelBGPrefabList;
    MapPanelPrefabList _mapEndPanelBGPrefabList;
    List<RectTransform> _mapPanelBGList = new List<RectTransform>();

    public void Setup(List<BusinessData> businessList) {
        // Assign Variables
        _mapPanelBGPrefabList = DataManager.instance.mapConfigurationData.mapPanelBGPrefabs;
        _mapEndPanelBGPrefabList = DataManager.instance.mapConfigurationData.mapPanelBGEndPrefabs;

        _mapPanelBGList.Clear();

        // Check map business requirement 
        BusinessData topBusinessData = businessList[businessList.Count - 1];
        bool hasTopAsset = DataManager.instance.mapConfigurationData.IsTopBusiness(topBusinessData);

        int i;
        bool isFirstElement = true;
        // Walks backwards, so instances are added to the container from the last business down to
        // the first. Example with three non-top businesses: i=2 gets DIRT_LEFT, then i=1 and i=0
        // get regular prefabs 1 and 0.
        for (i = businessList.Count - 1; i >= 0; i--) {
            BusinessData businessData = businessList[i];

            bool isTopBusiness = DataManager.instance.mapConfigurationData.IsTopBusiness(businessData);

            GameObject objectToSpawn;
            if (isTopBusiness) {
                if ((i % 2) == 0) {
                    objectToSpawn = _mapEndPanelBGPrefabList.assetPrefabsList[PANEL_BG_END_FENCE_LEFT];
                }
                else {
                    objectToSpawn = _mapEndPanelBGPrefabList.assetPrefabsList[PANEL_BG_END_FENCE_RIGHT];
                }
            }
            else if (isFirstElement) {
                // Only run this once
                isFirstElement = false;
                if (hasTopAsset) {
                    if ((i % 2) == 0) {
                        objectToSpawn = _mapEndPanelBGPrefabList.assetPrefabsList[PANEL_BG_END_CLEAN_LEFT];
                    }
                    else {
                        objectToSpawn = _mapEndPanelBGPrefabList.assetPrefabsList[PANEL_BG_END_CLEAN_RIGHT];
                    }
                }
                else {
                    if ((i % 2) == 0) {
                        objectToSpawn = _mapEndPanelBGPrefabList.assetPrefabsList[PANEL_BG_END_DIRT_LEFT];
                    }
                    else {
                        objectToSpawn = _mapEndPanelBGPrefabList.assetPrefabsList[PANEL_BG_END_DIRT_RIGHT];
                    }
                }
            }
            else {
                // The regular prefab list is indexed by business position, so it needs at least as
                // many entries as there are businesses.
                objectToSpawn = _mapPanelBGPrefabList.assetPrefabsList[i];
            }

            RectTransform panel = ((GameObject)Object.Instantiate(objectToSpawn)).GetComponent<RectTransform>();
            // Passing false keeps the prefab's local position and scale relative to the container
            // rather than its world placement.
            panel.transform.SetParent(_mapBGContainer, false);

            _mapPanelBGList.Add(panel);
        }
    }

    public void Clear() {
        // Always takes child 0 and detaches it first. Destroy is deferred to the end of the frame,
        // so an attached child would still count toward childCount and the loop would not end.
        while (_mapBGContainer.childCount > 0) {
            GameObject go = _mapBGContainer.GetChild(0).gameObject;
            go.transform.SetParent(null);
            Destroy(go);
        }
    }
}
