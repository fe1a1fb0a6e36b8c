/*
 * Holds inspector-set references to the controls of a settings dialog, which Header attributes
 * group into event dates, currencies and items, build info, businesses, promos, trades and
 * currency formatting. Apart from its nested cache class it has no methods of its own. Two static
 * members, a per-content cache of dynamic trade data and a promo list, are shared by every
 * instance and outlive any one dialog. The nested cache owns the trade objects it lists and
 * destroys them when it is cleared.
 */
using SoltaVex.Services;
using SoltaVex.Services.RateApp;
using UnityEngine;
using UnityEngine.UI;

public class TempSettingsDialog : DialogBase
{
    /// <summary>
    /// Pairs a season index with the dynamic trade objects made for it. An index of -1 marks an
    /// empty entry, and Clear resets the index to that value.
    /// </summary>
    private class DynamicTradeDataCache
    {
        public int seasonIndex = -1;
        /// <summary>
        /// The constructor replaces this initializer list with whatever it receives, which may be
        /// null, so Clear checks for null before using it.
        /// </summary>
        public System.Collections.Generic.List<DynamicTradeData> dynamicTradeDatas = new System.Collections.Generic.List<DynamicTradeData>();

        public DynamicTradeDataCache(int seasonIndex, System.Collections.Generic.List<DynamicTradeData> dynamicTradeDatas)
        {
            this.seasonIndex = seasonIndex;
            // The caller's list itself is stored, not a copy, so clearing this cache also empties
            // that list for anyone else who holds it.
            this.dynamicTradeDatas = dynamicTradeDatas;
        }

        public void Clear()
        {
            seasonIndex = -1;

            if(dynamicTradeDatas != null)
            {
                // Each entry is destroyed as a Unity object while the list still holds it;
                // emptying the list first would leave nothing to destroy.
                foreach(DynamicTradeData tradeData in dynamicTradeDatas)
                    Destroy(tradeData);

                dynamicTradeDatas.Clear();
            }
        }
    }

    /// <summary>
    /// Because this is static, entries stay keyed by content across all dialog instances and scene
    /// loads until they are cleared, with one cache per content key.
    /// </summary>
    private static System.Collections.Generic.Dictionary<UserData.Content, DynamicTradeDataCache> _testDynamicTradeDatasCache = new System.Collections.Generic.Dictionary<UserData.Content, DynamicTradeDataCache>();

    [Header("Events")]
    [SerializeField] private Text _eventServerStartTimeText;
    [SerializeField] private Text _eventServerEndTimeText;
    [SerializeField] private Text _eventServerCacheStartTimeText;
    [SerializeField] private Text _eventServerCacheEndTimeText;
    [SerializeField] private Text _eventServerCacheIdText;
    [SerializeField] private Text _eventSelectedStartTimeText;
    [SerializeField] private Text _eventSummaryEndTimeText;
    [SerializeField] private Text _eventSummaryEventIdText;
    [SerializeField] private Text _eventSelectedEndTimeText;
	[SerializeField] private InputField _nextEventStartDateField;
	[SerializeField] private InputField _nextEventEndDateField;
    [SerializeField] private Text _selectedEventSource;
    [SerializeField] private Toggle _forceDebugEventDatesToggle;
	
    [Header("Other")]
    [SerializeField] private Text _currencyTimerLabel;
    [SerializeField] private InputField _cashInput;
    [SerializeField] private InputField _liquorInput;
    [SerializeField] private InputField _hashCoinsInput;
    [SerializeField] private Dropdown _cardsDropdown;
    [SerializeField] private InputField _cardsInput;
    [SerializeField] private Dropdown _shardsDropdown;
    [SerializeField] private InputField _shardsInput;
    [SerializeField] private Dropdown _charactersDropdown;
    [SerializeField] private Dropdown _characterCostumesDropdown;
    [SerializeField] private Button _characterUnlockButton;
    [SerializeField] private Button _costumesButton;
    [SerializeField] private Text _costumesLevelText;
    [SerializeField] private Button _costumeUpgradeButton;
    [SerializeField] private Button _costumeDowngradeButton;
	[SerializeField] private Toggle _blockSavesToggle;
    [SerializeField] private Toggle _businessDebugToggle;
    [SerializeField] private Text _version;
    [SerializeField] private Slider _timeSlider;
    [SerializeField] private Text _timeAmount;
    [SerializeField] private Text _adsProviderInfo;
    [SerializeField] private Text _playerID;
    [SerializeField] private Text _gameServiceID;
    [SerializeField] private Button _playLastPlotPointButton;
    [SerializeField] private Dropdown _debugSaveDataDropdown;
    [SerializeField] private Dropdown _debugPlotPointDropdown;
    [SerializeField] private Button _buildInfoButton;
    [SerializeField] private Text _environment;
    [SerializeField] private Text _cloudBuildTarget;
    [SerializeField] private Text _buildNumber;
    [SerializeField] private Text _commitID;
    [SerializeField] private Text _scmBranch;
    [SerializeField] private InputField _versionOverrideField;
    [SerializeField] private Dropdown _businessDropdown;
    [SerializeField] private InputField _businessLevelField;
    [SerializeField] private InputField _businessOffsetXField;
    [SerializeField] private InputField _businessOffsetYField;
    [SerializeField] private Button _businessOffSeasonUpgradeButton;
    [SerializeField] private Button _businessOffsetApplyButton;
    [SerializeField] private Button _businessOffsetApplyAllButton;
    [SerializeField] private GameObject _businessOffsetEditorModeBlocker;
    [SerializeField] private GameObject _businessOffsetDeviceBlocker;
    [SerializeField] private Button _activatePromoButton;
    [SerializeField] private Button _loadPromoButton;
    [SerializeField] private SettingsNotification _notification;
    [SerializeField] private Dropdown _promosDropDown;
    [SerializeField] private InputField _promoDelayField;

    [Header("Trades")]
    [SerializeField] private Dropdown _tradesDropDown;
    [SerializeField] private Dropdown _dynamicTradesDropDown;
    [SerializeField] private Button _clearDynamicTradesButton;
	
    [Header("Currency Testing")]
    [SerializeField] private InputField _currencyExampleInputField;
    /// <summary>
    /// The results label is a TextMeshPro component, unlike the legacy UI Text labels used
    /// everywhere else in this dialog.
    /// </summary>
    [SerializeField] private TMPro.TextMeshProUGUI _currencyExampleResults;
    /// <summary>
    /// The 3 is only the default for newly added components; a value saved in the scene or prefab
    /// overrides it.
    /// </summary>
    [SerializeField] private int _defaultHour = 3;

    /// <summary>
    /// This is static and has no initializer, so it stays null until something assigns it and is
    /// then shared by every instance.
    /// </summary>
    private static System.Collections.Generic.List<PromoData> _availablePromos;
}
