/*
 * Holds one event's setup as a ScriptableObject asset, exposed through read-only properties over
 * private fields set in the inspector. Most properties return the stored reference or value as is.
 * startDate parses its stored text on every read, and liquorVideoAdInterval returns the span in
 * seconds. The methods look up alternative currencies, convert event liquor into permanent liquor,
 * and check a UserData's season against the event's minimum.
 */
using SoltaVex.Core;
using SoltaVex.Services.Localization;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is all the data needed to setup an event
/// </summary>
[CreateAssetMenu(menuName = "Events/Event Data")]
public class EventData : ScriptableObject
{
  #region Serialized Fields

  [Header("General Settings")]
  [SerializeField]
  private ImmutableString _eventID;

  [SerializeField]
  private string _eventFamilyID;

  /// <summary>
  /// Default 3. IsAboveSeasonRequirement passes when the user's season index is equal or higher, so
  /// season index 3 already qualifies.
  /// </summary>
  [SerializeField]
  private int _minimumRequiredSeason = 3;

  [Header("Schedule")]
  [SerializeField]
  [DateString("dd/MM/yyyy HH:mm:ss", true)]
  private string _startDate;

  [Header("Currency Settings")]
  [SerializeField]
  private List<AltCurrencyData> _altCurrencies;

  [SerializeField]
  private int _upsellDialogSeasonActivate;

  [Header("Content Settings")]
  [SerializeField]
  private BusinessDataSortedList _businesses;

  [SerializeField]
  private CharacterDataSortedList _characters;

  [SerializeField]
  private SeasonDataSortedList _seasons;

  [SerializeField]
  private MapConfigurationData _mapConfiguration;

  [SerializeField]
  private Economy _economy;

  [SerializeField]
  private PromoConfigurationData _promoConfiguration;

  [SerializeField]
  private GlobalPromoConfigurationData _globalPromoConfiguration;

  [SerializeField]
  private EventMilestoneSettings _milestoneSettings;

  [SerializeField]
  private EventThemeSettings _themeSettings;

  [SerializeField]
  private EventLocalizationSettings _localizationSettings;

  [SerializeField]
  private EventUISettings _uiSettings;

  /// <summary>
  /// If left at 0, ConvertEventLiquorToPermanentLiquor returns 0 for any input.
  /// </summary>
  [Header("")]
  [SerializeField]
  private double _liquorConversionRate;

  [SerializeField]
  private double _liquorConversionMax = 1000;

  [Header("Ad Interval")]
  [SerializeField]
  private SerializableTimeSpan _liquorVideoAdInterval;

  [SerializeField]
  private AdBonusData _adBonusData;

  [Header("Timer Trunk")]
  [SerializeField]
  private float _timerTrunkIntervalSeconds = 3600 * 4;
  #endregion

  #region Properties

  public string eventID
  {
    get { return _eventID; }
  }

  public string eventFamilyID
  {
    get { return _eventFamilyID; }
  }

  public int minimumRequiredSeason
  {
    get { return _minimumRequiredSeason; }
  }

  public DateTime startDate
  {
    // Parsed again on each read; the result is not cached.
    get { return BackendServiceCallManager.ParseServerDateUTC(_startDate); }
  }

  public List<AltCurrencyData> altCurrencies
  {
    get { return _altCurrencies; }
  }

  public int upsellDialogSeasonActivate
  {
    get { return _upsellDialogSeasonActivate; }
  }

  public BusinessDataSortedList businesses
  {
    get { return _businesses; }
  }

  public CharacterDataSortedList characters
  {
    get { return _characters; }
  }

  public SeasonDataSortedList seasons
  {
    get { return _seasons; }
  }

  public MapConfigurationData mapConfiguration
  {
    get { return _mapConfiguration; }
  }

  public Economy economy
  {
    get { return _economy; }
  }

  public PromoConfigurationData promoConfiguration
  {
    get { return _promoConfiguration; }
  }

  public GlobalPromoConfigurationData globalPromoConfiguration
  {
    get { return _globalPromoConfiguration; }
  }

  public EventMilestoneSettings milestoneSettings
  {
    get { return _milestoneSettings; }
  }

  public EventThemeSettings themeSettings
  {
    get { return _themeSettings; }
  }

  public EventLocalizationSettings localizationSettings
  {
    get { return _localizationSettings; }
  }

  public EventUISettings uiSettings
  {
    get { return _uiSettings; }
  }

  public AdBonusData adBonusData
  {
    get { return _adBonusData; }
  }

  public double liquorConversionRate
  {
    get { return _liquorConversionRate; }
  }
  public double liquorConversionMax
  {
      get { return _liquorConversionMax; }
  }
  public float timerTrunkIntervalSeconds
  {
    get { return _timerTrunkIntervalSeconds; }
  }
    public double liquorVideoAdInterval
    {
        // Returns the configured span as total seconds rather than as a span object.
        get { return _liquorVideoAdInterval.totalSeconds; }
    }
    #endregion
    #region Public Methods

    /// <summary>
    /// Scans the list in order and returns the first entry with a matching currency, so with
    /// duplicates the earlier entry wins. Returns null when the list is null or nothing matches.
    /// </summary>
    public AltCurrencyData GetAlternativeCurrency(UserData.Currency currency)
  {
    if (_altCurrencies == null)
      return null;

    foreach (AltCurrencyData altCurrency in _altCurrencies)
    {
      if (altCurrency == null)
        continue;

      if (altCurrency.currency == currency)
        return altCurrency;
    }

    return null;
  }

  public string GetLocalizaedAltCurrencyName(UserData.Currency currency)
  {
    if (_altCurrencies == null)
      return null;

    // Uses the same first-match rule as GetAlternativeCurrency.
    AltCurrencyData altCurrency = _altCurrencies.Find((AltCurrencyData match) => { return match.currency == currency; });
    if (altCurrency != null)
      return altCurrency.name;

    return null;
  }

  public double ConvertEventLiquorToPermanentLiquor(double eventLiquor)
  {
    // Scales, floors, then caps. With a rate of 0.5, 2501 gives floor(1250.5) = 1250, which the
    // default cap of 1000 reduces to 1000. With the same rate, 999 gives 499.
    return Math.Min(Math.Floor(eventLiquor * liquorConversionRate), liquorConversionMax);
  }

  public bool IsAboveSeasonRequirement(UserData userData)
  {
    return userData.seasonIndex >= minimumRequiredSeason;
  }

  #endregion

  #region Nested Classes

  /// <summary>
  /// Display data for one currency: its localized name, HUD sprite and text colour, and add-button
  /// sprite.
  /// </summary>
  [Serializable]
  public class AltCurrencyData
  {
    [SerializeField]
    private UserData.Currency _currency;

    [SerializeField]
    private LocalizableString _name;

    [SerializeField]
    private Sprite _currencySprite;

    [SerializeField]
    private Color _hudTextColor;

    [SerializeField]
    private Sprite _addButtonSprite;

    public UserData.Currency currency
    {
      get { return _currency; }
    }

    public string name
    {
      // Converts the stored LocalizableString to a string on each read.
      get { return _name; }
    }

    public Sprite currencySprite
    {
      get { return _currencySprite; }
    }

    public Color hudTextColor
    {
      get { return _hudTextColor; }
    }

    public Sprite addButtonSprite
    {
      get { return _addButtonSprite; }
    }
  }


  #endregion
}
