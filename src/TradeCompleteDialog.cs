/*
 * Shows the player what a finished trade gave them, as a single card built from a prefab.
 * Initialize picks the prefab: it uses the matching upgradeable prefab when the trade gives an
 * asset, and the currency prefab otherwise. It then instantiates that prefab under the container
 * and records the display. When the dialog closes, it tells TradeService to complete the trade. It
 * then cleans up every recorded display and hands off to the base close.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
///   Dialog to show to the player when they have successfully traded with a character.
/// </summary>
public class TradeCompleteDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _title;
    
    [SerializeField]
    private TextMeshProUGUI _okButtonText;

    [SerializeField]
    private GameObject _currencyTradeItemPrefab;
    
    [SerializeField]
    private GameObject _crateTradeItemPrefab;
    
    [SerializeField]
    private List<UpgradeablePrefab> _upgradeableTradeItemPrefabs = new List<UpgradeablePrefab>();

    [SerializeField]
    private Transform _tradeItemContainer;

    /// <summary>
    /// Created in Initialize. Initialize must therefore run before the dialog closes, because
    /// OnClosed loops over this list.
    /// </summary>
    private List<ICardDisplay> _cardDiplays;
    private TradeData _tradeData;

    /// <summary>
    ///   Sets up the dialog once it is loaded.
    /// </summary>
    /// <param name="tradeData">Trade that just happened with the player.</param>
    public void Initialize(TradeData tradeData)
    {
        _cardDiplays = new List<ICardDisplay>();
        
        _tradeData = tradeData;

        _title.text = UILocalizationSettings.main.tradeCompleteDialogTitleText.GetLocalized();
        _okButtonText.text = UILocalizationSettings.main.tradeCompleteDialogOKButtonText.GetLocalized();

        // Only the gives side of the trade is displayed; the takes side is never shown here.
        if (tradeData.GivesAsset())
        {
            UpgradeableType upgradeableType = DataManager.instance.GetUpgradeableTypeFromCardType(tradeData.givesAsset.GetLegacyCardType());
            // Find returns null when no entry has this upgradeable type. In that case no card is
            // added and the container stays empty.
            UpgradeablePrefab prefabData = _upgradeableTradeItemPrefabs.Find(prefab => prefab.upgradeableType == upgradeableType);

            if (prefabData != null)
            {
                AddTradeItem(prefabData.prefab, tradeData.givesQuantity, tradeData.givesAsset);
            }
        }
        else
        {
            // The trade data itself is passed as the display data, so the currency card reads its
            // currency from the trade.
            AddTradeItem(_currencyTradeItemPrefab, tradeData.givesQuantity, tradeData);
        }
    }

    protected override void OnClosed(DialogBase dialog)
    {
        // The trade is completed before the displays are cleaned up and before the base close
        // runs.
        TradeService.instance.CompleteTrade();

        foreach (var cardDisplay in _cardDiplays)
        {
            cardDisplay.Cleanup();
        }

        _tradeData = null;

        base.OnClosed(dialog);
    }

    private void AddTradeItem(GameObject prefab, double quantity, IProgressData displayData)
    {
        GameObject cardGameObject = Instantiate(prefab);
        // The prefab needs a component implementing ITradableCardDisplay, or this returns null and
        // the Setup call below fails.
        ITradableCardDisplay tradeableCardDisplay = cardGameObject.GetComponent<ITradableCardDisplay>();
        tradeableCardDisplay.Setup(displayData);
        tradeableCardDisplay.SetQuantity(quantity);
        // Passing false keeps the card's local layout values relative to the container instead of
        // preserving its world position.
        tradeableCardDisplay.transform.SetParent(_tradeItemContainer, false);

        // Recorded so that OnClosed can call Cleanup on it.
        _cardDiplays.Add(tradeableCardDisplay);
    }

    /// <summary>
    ///   A class to connect a prefab to an upgradeable type.
    /// </summary>
    [System.Serializable]
    private class UpgradeablePrefab
    {
        [SerializeField]
        private GameObject _prefab;
        
        [SerializeField]
        private UpgradeableType _upgradeableType = UpgradeableType.Character;

        public UpgradeableType upgradeableType
        {
            get
            {
                return _upgradeableType;
            }
        }

        public GameObject prefab
        {
            get
            {
                return _prefab;
            }
        }
    }
}
