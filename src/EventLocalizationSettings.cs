/*
 * Gathers an event's user-facing texts as LocalizableString fields, grouped by inspector headers:
 * general labels, buttons, and the start, info, leave, complete and loading screens. Each property
 * turns its field into a plain string through LocalizableString's conversion when read. Callers
 * therefore only ever handle strings, never the localizable type.
 */
using SoltaVex.Services.Localization;
using UnityEngine;

/// <summary>
/// Holds the localized strings of an event
/// </summary>
[CreateAssetMenu(menuName = "Events/Event Localization Settings")]
public class EventLocalizationSettings : ScriptableObject {
  #region Serialized Fields

  /// <summary>
  /// Header attributes only group fields in the inspector and do nothing at runtime.
  /// </summary>
  [Header("General")]
  [SerializeField]
  private LocalizableString _displayName;

  [SerializeField]
  private LocalizableString _description;

  [SerializeField]
  private LocalizableString _complete;

  [SerializeField]
  private LocalizableString _event;

  [Header("Buttons")]
  [SerializeField]
  private LocalizableString _letsGo;

  [SerializeField]
  private LocalizableString _noThanks;

  [SerializeField]
  private LocalizableString _collectRewards;

  [Header("Event Start")]
  [SerializeField]
  private LocalizableString _eventStartDescription;

  [Header("Event Info")]
  [SerializeField]
  private LocalizableString _eventRules;

  [SerializeField]
  private LocalizableString _eventRulesContent;

  [Header("Leave Event")]
  [SerializeField]
  private LocalizableString _backToMainPark;

  [SerializeField]
  private LocalizableString _returnToParkTitle;

  [SerializeField]
  private LocalizableString _returnToParkContent;

  [SerializeField]
  private LocalizableString _stayButton;

  [SerializeField]
  private LocalizableString _leaveButton;

  [Header("Event Complete")]
  [SerializeField]
  private LocalizableString _eventComplete;

  [Header("Loading")]
  [SerializeField]
  private LocalizableString _loading;

  [SerializeField]
  private LocalizableString _loadingEventPark;

  [SerializeField]
  private LocalizableString _loadingMainPark;

  #endregion

  #region Properties

  /// <summary>
  /// Nothing is cached here. Every read converts the field again rather than returning a stored
  /// string.
  /// </summary>
  public string displayName {
    get { return _displayName; }
  }

  public string description {
    get { return _description; }
  }

  public string complete {
    get { return _complete; }
  }

  /// <summary>
  /// Named eventString because event is a reserved word in C#. It reads the _event field.
  /// </summary>
  public string eventString {
    get { return _event; }
  }

  public string letsGo {
    get { return _letsGo; }
  }

  public string noThanks {
    get { return _noThanks; }
  }

  public string collectRewards {
    get { return _collectRewards; }
  }

  public string eventStartDescription {
    get { return _eventStartDescription; }
  }

  public string eventRules {
    get { return _eventRules; }
  }

  public string eventRulesContent {
    get { return _eventRulesContent; }
  }

  public string backToMainPark {
    get { return _backToMainPark; }
  }

  public string returnToParkTitle {
    get { return _returnToParkTitle; }
  }

  public string returnToParkContent {
    get { return _returnToParkContent; }
  }

  public string stayButton {
    get { return _stayButton; }
  }

  public string leaveButton {
    get { return _leaveButton; }
  }

  public string eventComplete {
    get { return _eventComplete; }
  }

  public string loading {
    get { return _loading; }
  }

  public string loadingEventPark {
    get { return _loadingEventPark; }
  }

  public string loadingMainPark {
    get { return _loadingMainPark; }
  }
  #endregion
}
