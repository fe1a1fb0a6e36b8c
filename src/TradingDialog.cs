/*
 * Shows one trade: the trader's head, localized labels, one card for what is taken and one for
 * what is given. While open, it listens to cash, hash coin, liquor and card changes, so the yes
 * button is enabled only while the player can afford the trade. Yes runs its callback once, then
 * opens the trade complete dialog and closes this one when that dialog is ready; no and cancel run
 * their callbacks and close. Initialize must be called before use, and OnClosed removes the
 * listeners and cleans up the cards.
 */
using System;
using System.Collections.Generic;
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TradingDialog : DialogBase
{
    [SerializeField] private Image _characterHead = null;
    [SerializeField] private TextMeshProUGUI _title = null;
    [SerializeField] private TextMeshProUGUI _gotItLabel = null;
    [SerializeField] private TextMeshProUGUI _needItLabel = null;

    [SerializeField] private GameObject _currencyTradeItemPrefab = null;
    [SerializeField] private GameObject _crateTradeItemPrefab = null;
    [SerializeField, Tooltip("Upgradable type specific prefabs.")] private List<UpgradeablePrefab> _upgradeableTradeItemPrefabs = new List<UpgradeablePrefab>();
    
    [SerializeField] private Transform _tradeItemContainer = null;

    [SerializeField] private Button _yesButton = null;
    [SerializeField] private TextMeshProUGUI _yesButtonText = null;
    [SerializeField] private TextMeshProUGUI _noButtonText = null;
    [SerializeField] private TextMeshProUGUI _waitButtonText = null;

    /// <summary>
    /// Holds the cards created by AddTradeItem; each one is cleaned up when the dialog closes.
    /// </summary>
    List<ICardDisplay> _cardDiplays;
    TradeData _currentTradeData;

    Action _yesCallback;
    Action _noCallback;
    Action _cancelCallback;
    /// <summary>
    /// Blocks a second yes press before the dialog closes, which would otherwise run the yes
    /// callback twice.
    /// </summary>
    bool _yesPressed;

    /// <summary>
    /// Inspector mapping from an upgradeable type to the card prefab used for assets of that type.
    /// </summary>
    [System.Serializable]
    private class UpgradeablePrefab
    {
        [SerializeField] private GameObject _prefab;
        [SerializeField] private UpgradeableType _upgradeableType = UpgradeableType.Character;

        public UpgradeableType upgradeableType => _upgradeableType;
        public GameObject prefab => _prefab;
    }

    public void Initialize(TradeData tradeData, Action yesCallback, Action noCallback, Action cancelCallback = null)
    {
        Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.lunchBag.asset);
        
        _cardDiplays = new List<ICardDisplay>();

        CostumeDisplay.AddAndScalePrefabToTransform(tradeData.tradeCharacter.defaultHeadPrefab, _characterHead.transform, true);

        _gotItLabel.text = UILocalizationSettings.main.tradeDialogGotItText.GetLocalized();
        _needItLabel.text = UILocalizationSettings.main.tradeDialogNeedItText.GetLocalized();
        _yesButtonText.text = UILocalizationSettings.main.tradeDialogYesButtonText.GetLocalized();
        _noButtonText.text = UILocalizationSettings.main.tradeDialogNoButtonText.GetLocalized();
        _waitButtonText.text = UILocalizationSettings.main.tradeDialogWaitButtonText.GetLocalized();

        // An asset side picks its prefab by the asset's upgradeable type, and if no prefab
        // matches, that side shows no card. A currency side gets a currency card fed the whole
        // TradeData, which holds the currency.
        if (tradeData.TakesAsset())
        {
            UpgradeableType upgradeableType = DataManager.instance.GetUpgradeableTypeFromCardType(tradeData.takesAsset.GetLegacyCardType());
            UpgradeablePrefab upgradeablePrefab = _upgradeableTradeItemPrefabs.Find(prefab => prefab.upgradeableType == upgradeableType);
            if (upgradeablePrefab != null) { AddTradeItem(upgradeablePrefab.prefab, tradeData.takesQuantity, tradeData.takesAsset); }
        }
        else { AddTradeItem(_currencyTradeItemPrefab, tradeData.takesQuantity, tradeData); }
        if (tradeData.GivesAsset())
        {
            UpgradeableType upgradeableType = DataManager.instance.GetUpgradeableTypeFromCardType(tradeData.givesAsset.GetLegacyCardType());
            UpgradeablePrefab upgradeablePrefab = _upgradeableTradeItemPrefabs.Find(prefab => prefab.upgradeableType == upgradeableType);
            if (upgradeablePrefab != null) { AddTradeItem(upgradeablePrefab.prefab, tradeData.givesQuantity, tradeData.givesAsset); }
        }
        else { AddTradeItem(_currencyTradeItemPrefab, tradeData.givesQuantity, tradeData); }

        _currentTradeData = tradeData;
        _yesCallback = yesCallback;
        _noCallback = noCallback;
        _cancelCallback = cancelCallback;
        // Reset so a reused dialog accepts yes again.
        _yesPressed = false;

        UserData.current.onCashChanged += HandleCurrencyChanged;
        UserData.current.onHashCoinsChanged += HandleCurrencyChanged;
        UserData.current.onLiquorsChanged += HandleCurrencyChanged;
        UserData.current.cards.onCardsChanged += UpdateButtonStates;
        // Called once now so the button is correct before any change event fires.
        UpdateButtonStates();
    }

    protected override void OnClosed(DialogBase dialog)
    {
        base.OnClosed(dialog);
        UserData.current.onCashChanged -= HandleCurrencyChanged;
        UserData.current.onHashCoinsChanged -= HandleCurrencyChanged;
        UserData.current.onLiquorsChanged -= HandleCurrencyChanged;
        UserData.current.cards.onCardsChanged -= UpdateButtonStates;

        foreach (ICardDisplay display in _cardDiplays) { display.Cleanup(); }
        _currentTradeData = null;
        _yesCallback = null;
        _noCallback = null;
    }

    /// <summary>
    /// Instantiates the prefab unparented and sets it up with the data and quantity. It then
    /// reparents the card into the container with worldPositionStays false, so the card keeps its
    /// local layout. The prefab must carry an ITradableCardDisplay.
    /// </summary>
    void AddTradeItem(GameObject prefab, double quantity, IProgressData displayData)
    {
        GameObject instance = Instantiate(prefab);
        ITradableCardDisplay cardDisplay = instance.GetComponent<ITradableCardDisplay>();
        cardDisplay.Setup(displayData);
        cardDisplay.SetQuantity(quantity);

        cardDisplay.transform.SetParent(_tradeItemContainer, false);

        _cardDiplays.Add(cardDisplay);
    }

    /// <summary>
    /// Adapts the currency change events, which pass a user and a value, to UpdateButtonStates.
    /// </summary>
    void HandleCurrencyChanged(UserData user, double value)
    {
        UpdateButtonStates();
    }

    void UpdateButtonStates()
    {
        _yesButton.interactable = UserData.current.CanAffordTrade(_currentTradeData);
    }

    public void HandleYesButtonPress()
    {
        if (_yesPressed) { return; }
        _yesPressed = true;
        _yesCallback?.Invoke();
        // The callback reads _currentTradeData, and closing this dialog clears it, so Close must
        // stay after Initialize.
        ScreenManager.instance.ShowDialogAsync<TradeCompleteDialog>("TradeCompleteDialog", true, false, (TradeCompleteDialog dialog) =>
        {
            dialog.Initialize(_currentTradeData);
            Close();
        });
    }

    public void HandleNoButtonPress()
    {
        _noCallback?.Invoke();
        Close();
    }

    public void HandleCancelButtonPress()
    {
        _cancelCallback?.Invoke();
        Close();
    }
}
