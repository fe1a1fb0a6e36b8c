/*
 * Lists a crate's drop chances. Initialize takes the crate's valid contents, builds drop rates
 * from them, sets the localized title and a message formatted with the crate's reward count, then
 * adds one chance-group row per group under the scroll content. OnClose destroys the whole object,
 * as this class does not derive from DialogBase.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CrateContentsDialog : MonoBehaviour
{
    [SerializeField]
    private ScrollRect _scrollRect;

    [SerializeField]
    private GameObject _chanceGroupPrefab;

    [SerializeField]
    private Transform _scrollContent;

    [SerializeField]
    private TMPro.TextMeshProUGUI _title;

    [SerializeField]
    private TMPro.TextMeshProUGUI _message;

    public void Initialize(CrateData crateData)
    {
        List<WeightedCrateContents> contents = crateData.GetValidContents();
        CrateDropRates dropRates = CrateData.GenerateCrateDropRates(contents);

        _title.text = (string)DataManager.instance.uiLocalizationSettings.crateDropRatesTitle;
        _message.text = string.Format((string)DataManager.instance.uiLocalizationSettings.crateDropRatesMessage, crateData.numberOfRewards);
        DisplayDropRates(dropRates);
    }

    private void DisplayDropRates(CrateDropRates dropRates)
    {
        // Alternates per row: the first row gets true, the second false, and so on.
        bool increaseSpacing = true;

        foreach (var chanceGroup in dropRates)
        {
            GameObject displayObject = Instantiate(_chanceGroupPrefab);
            displayObject.SetActive(true);
            // worldPositionStays false so the row takes its layout from the scroll content.
            displayObject.transform.SetParent(_scrollContent, false);
            var display = displayObject.GetComponent<CrateChanceGroup>();
            display.DisplayChances(chanceGroup, increaseSpacing);
            increaseSpacing = !increaseSpacing;
        }
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }
}
