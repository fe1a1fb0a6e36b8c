/*
 * Fills itself with one instantiated row per drop rate, each row showing its chance, and sets
 * background visibility from displayBackground.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CrateChanceGroup : MonoBehaviour
{
    [SerializeField]
    private GameObject _chanceRowPrefab;
    [SerializeField]
    private Image _background;

    public void DisplayChances(List<DropRate> dropRates, bool displayBackground)
    {
        foreach (DropRate dropRate in dropRates)
        {
            var go = GameObject.Instantiate(_chanceRowPrefab);
            go.SetActive(true);
            go.transform.SetParent(this.transform, false);
            var row = go.GetComponent<CrateChanceRow>();
            row.DisplayChance(dropRate);
            // This is set inside the loop, so an empty list leaves the background as it was.
            _background.enabled = displayBackground;
        }
    }
}
