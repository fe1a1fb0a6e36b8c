/*
 * Sets the map's top cap image from the last business in the list: the refinery sprite when it is
 * a top business, the junkyard sprite otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapScreenTopCap : MonoBehaviour {
    [SerializeField] Sprite _junkYard;
    [SerializeField] [Tooltip("A.K.A. 'With Top Business'. The name was kept for backwards compatibility with pre 1.11.1 clients")]
    Sprite _withOilRefinery;
    /// <summary>
    /// Must carry an Image component; Setup fetches it on every call, and an empty business list
    /// throws on the index.
    /// </summary>
    [SerializeField] GameObject _topCap;

    public void Setup(List<BusinessData> businessList) {
        BusinessData topBusinessData = businessList[businessList.Count - 1];
        bool hasTopAsset = DataManager.instance.mapConfigurationData.IsTopBusiness(topBusinessData);
        if (hasTopAsset) {
            _topCap.GetComponent<UnityEngine.UI.Image>().sprite = _withOilRefinery;
        }
        else {
            _topCap.GetComponent<UnityEngine.UI.Image>().sprite = _junkYard;
        }
    }
}
