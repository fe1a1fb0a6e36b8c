/*
 * Analytics event types for Mentor. Each subclass passes its event name to MentorEvent, turns null
 * strings into empty ones, and trims them to fixed field sizes in its constructor. It then
 * overrides AddEventData to write its own keys after the base has written the event name, the user
 * stats and any currency lists. GetEventData builds a fresh Hashtable through that override chain;
 * userData must be set first, since the base reads it. The purchase-type events also read
 * Mentor.Instance.config while being constructed.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

namespace SoltaVex.Services.Mentor
{
    /// <summary>
    /// Test event
    /// </summary>
    public class ABTestEvent : MentorEvent
    {
        /// <summary>
        /// Character limits applied by FormatString. Longer names are cut, so a 70-character test
        /// name keeps its first 64.
        /// </summary>
        public const int TEST_NAME_SIZE = 64;
        public const int GROUP_NAME_SIZE = 64;

        protected string _testname;
        protected string _groupName;

        public ABTestEvent(string testName, string groupName)
            : base("abTest")
        {
            _testname = FormatString(testName == null ? string.Empty : testName, TEST_NAME_SIZE);
            _groupName = FormatString(groupName == null ? string.Empty : groupName, GROUP_NAME_SIZE);
        }

        /// <summary>
        /// Calling the base first writes the event name, user stats and currency lists; the test
        /// name and group are then added under their own keys.
        /// </summary>
        public override void AddEventData(Hashtable data)
        {
            base.AddEventData(data);
            data["testName"] = _testname;
            data["groupName"] = _groupName;
        }
    }
    /// <summary>
    /// Achievment event.
    /// </summary>
    public class AchievmentEvent : MentorEvent
    {
        public const int ACHIEVMENT_NAME_SIZE = 64;

        protected string _achievmentName;
        protected int _points;

        /// <summary>
        /// Points are stored unchanged; only the name is trimmed to 64 characters.
        /// </summary>
        public AchievmentEvent(string achievmentName, int points)
            : base("achievement")
        {
            _achievmentName = FormatString(achievmentName == null ? string.Empty : achievmentName, ACHIEVMENT_NAME_SIZE);
            _points = points;
        }

        public override void AddEventData(Hashtable data)
        {
            base.AddEventData(data);
            // Achievement and action events both send their main string under the key name.
            data["name"] = _achievmentName;
            data["points"] = _points;
        }
    }

    /// <summary>
    /// Action event.
    /// </summary>
    public class ActionEvent : MentorEvent
    {
        public const int NAME_SIZE = 64;
        public const int SOURCE_SIZE = 64;

        protected string _actionName;
        protected string _source;

        /// <summary>
        /// Both strings become empty when null and are cut to 64 characters.
        /// </summary>
        public ActionEvent(string actionName, string source)
            : base("action")
        {
            _actionName = FormatString(actionName == null ? string.Empty : actionName, NAME_SIZE);
            _source = FormatString(source == null ? string.Empty : source, SOURCE_SIZE);
        }

        public override void AddEventData(Hashtable data)
        {
            base.AddEventData(data);
            data["name"] = _actionName;
            data["source"] = _source;
        }
    }

    /// <summary>
    /// Award event.
    /// </summary>
    public class AwardEvent : MentorEvent
    {
        public const int SOURCE_SIZE = 64;
        public const int SUBSOURCE_SIZE = 64;
        public const int ITEM_TYPE_SIZE = 64;
        public const int ITEM_NAME_SIZE = 64;


        protected string _itemType;
        protected string _itemSubType;
        protected string _itemName;
        protected string _itemDisplayName;
        protected int _numPurchases;
        protected int _itemCountPerPurchase;

        protected string _source;
        protected string _subSource;

        /// <summary>
        /// itemSubType and itemDisplayName are only null-coalesced, not trimmed, so they reach the
        /// payload at full length. The two counts are stored as given.
        /// </summary>
        public AwardEvent(string itemType, string itemSubType, string itemName, string itemDisplayName, int numPurchases, int itemCountPerPurchase, string source, string subSource)
            : base("award")
        {
            _itemType = FormatString(itemType == null ? string.Empty : itemType, ITEM_TYPE_SIZE);
            _itemSubType = itemSubType == null ? string.Empty : itemSubType;
            _itemName = FormatString(itemName == null ? string.Empty : itemName, ITEM_NAME_SIZE);
            _itemDisplayName = itemDisplayName == null ? string.Empty : itemDisplayName;
            _numPurchases = numPurchases;
            _itemCountPerPurchase = itemCountPerPurchase;
            _source = FormatString(source == null ? string.Empty : source, SOURCE_SIZE);
            _subSource = FormatString(subSource == null ? string.Empty : subSource, SUBSOURCE_SIZE);
        }

        public override void AddEventData(Hashtable data)
        {
            base.AddEventData(data);
            data["itemType"] = _itemType;
            data["itemSubtype"] = _itemSubType;
            data["itemName"] = _itemName;
            data["itemDisplayName"] = _itemDisplayName;
            // The number of purchases is sent as itemAmount and the per-purchase count as
            // itemCount. PurchaseEvent and the currency entries use the same keys.
            data["itemAmount"] = _numPurchases;
            data["itemCount"] = _itemCountPerPurchase;
            data["source"] = _source;
            data["subsource"] = _subSource;
        }
    }

    /// <summary>
    /// Error event.
    /// </summary>
    public class ErrorEvent : MentorEvent
    {
        public const int SOURCE_SIZE = 64;
        public const int SUBSOURCE_SIZE = 64;
        public const int TYPE_SIZE = 64;
        public const int SUBTYPE_SIZE = 64;
        /// <summary>
        /// Field limits for FormatString: the stack trace allows up to 8192 characters, reason and
        /// url 1024, and the other fields 64.
        /// </summary>
        public const int REASON_SIZE = 1024;
        public const int URL_SIZE = 1024;
        public const int FUNCTION_NAME_SIZE = 64;
        public const int STACK_TRACE_SIZE = 8192;
        public const int DEVICE_MODEL_SIZE = 64;

        protected string _source;
        protected string _subsource;
        protected string _type;
        protected string _subtype;
        protected string _reason;
        protected string _url;
        protected string _functionName;
        protected string _stackTrace;

        /// <summary>
        /// Exception-based form. Type is filled from exception.Message, subtype from the type
        /// argument, and function and trace from exception.Source and exception.StackTrace. A null
        /// exception leaves those three empty.
        /// </summary>
        public ErrorEvent(Exception exception, string type, string reason, string url, string source, string subSource)
            : base("error")
        {
            _source = FormatString(source == null ? string.Empty : source, SOURCE_SIZE);
            _subsource = FormatString(subSource == null ? string.Empty : subSource, SUBSOURCE_SIZE);
            _type = FormatString(exception == null ? string.Empty : exception.Message, TYPE_SIZE);
            _subtype = FormatString(type == null ? string.Empty : type, SUBTYPE_SIZE);
            _reason = FormatString(reason == null ? string.Empty : reason, REASON_SIZE);
            _url = FormatString(url == null ? string.Empty : url, URL_SIZE);
            _functionName = FormatString(exception == null ? string.Empty : exception.Source, FUNCTION_NAME_SIZE);
            _stackTrace = FormatString(exception == null ? string.Empty : exception.StackTrace, STACK_TRACE_SIZE);
        }

        /// <summary>
        /// String-based form, used by Mentor's log hook. The same type string fills both type and
        /// subtype, and function is always empty.
        /// </summary>
        public ErrorEvent(string stackTrace, string type, string reason, string url = null, string source = null, string subSource = null)
            : base("error")
        {
            _source = FormatString(source == null ? string.Empty : source, SOURCE_SIZE);
            _subsource = FormatString(subSource == null ? string.Empty : subSource, SUBSOURCE_SIZE);
            _type = FormatString(type == null ? string.Empty : type, TYPE_SIZE);
            _subtype = FormatString(type == null ? string.Empty : type, SUBTYPE_SIZE);
            _reason = FormatString(reason == null ? string.Empty : reason, REASON_SIZE);
            _url = FormatString(url == null ? string.Empty : url, URL_SIZE);
            _functionName = string.Empty;
            _stackTrace = FormatString(stackTrace == null ? string.Empty : stackTrace, STACK_TRACE_SIZE);
        }

        public override void AddEventData(Hashtable data)
        {
            base.AddEventData(data);
            data["source"] = _source;
            data["subsource"] = _subsource;
            data["type"] = _type;
            data["subtype"] = _subtype;
            data["reason"] = _reason;
            data["url"] = _url;
            data["function"] = _functionName;
            data["trace"] = _stackTrace;
            // The device model is read from SystemInfo each time the data is built, not stored by
            // the constructor, and is cut to 64 characters.
            data["deviceModel"] = FormatString(SystemInfo.deviceModel, DEVICE_MODEL_SIZE);
        }
    }

    /// <summary>
    /// Failed Purchase event.
    /// </summary>
    public class FailedPurchaseEvent : MentorEvent
    {
        private const string EVENT_NAME          = "purchaseFailed";
        private const int CURRENCY_CODE_SIZE     = 16;
        private const int ITEM_TYPE_SIZE         = 64;
        private const int ITEM_NAME_SIZE         = 64;
        private const int TRANSACTION_ID_SIZE    = 350;
        private const int FAILURE_REASON_SIZE    = 128;

        private readonly string _itemType;
        private readonly string _itemName;
        private readonly int _itemAmount;
        private readonly string _cost;
        private readonly string _revenue;
        private readonly string _currencyCode;
        private readonly string _transactionId;
        private readonly string _failureReason;

        // Use this contrustctor when transactionID is not known
        public FailedPurchaseEvent(string failureReason) : base(EVENT_NAME)
        {
            // Every field except the reason is left empty and the amount is 0, so the payload
            // still carries all keys.
            _itemType = string.Empty;
            _itemName = string.Empty;
            _itemAmount = 0;
            _cost = string.Empty;
            _revenue = string.Empty;
            _currencyCode = string.Empty;
            _transactionId = string.Empty;
            _failureReason = FormatString(failureReason == null ? string.Empty : failureReason, FAILURE_REASON_SIZE);
        }

        /// <summary>
        /// Requires Mentor.Setup to have run, since revenue reads Mentor.Instance.config. Cost and
        /// revenue are stored as strings in the current culture's number format. For example, a
        /// cost of 4.99 with a 0.3 cut gives about 3.493.
        /// </summary>
        public FailedPurchaseEvent(string currencyCode, float cost, string transactionId,
            string itemType, string itemName, int numPurchases, string failureReason) : base(EVENT_NAME)
        {
            _itemType = FormatString(itemType == null ? string.Empty : itemType, ITEM_TYPE_SIZE);
            _itemName = FormatString(itemName == null ? string.Empty : itemName, ITEM_NAME_SIZE);
            _itemAmount = numPurchases;
            _cost = cost.ToString();
            _revenue = (cost * (1.0f - Mentor.Instance.config.platformRevenueCutPercent)).ToString();
            _currencyCode = FormatString(currencyCode == null ? string.Empty : currencyCode, CURRENCY_CODE_SIZE);
            _transactionId = FormatString(transactionId == null ? string.Empty : transactionId, TRANSACTION_ID_SIZE);
            _failureReason = FormatString(failureReason == null ? string.Empty : failureReason, FAILURE_REASON_SIZE);
        }

        /// <summary>
        /// Shares PurchaseEvent's key names for item, cost, revenue, currency and transaction id,
        /// but sends no subtype, itemCount or display name. failureReason is its own key.
        /// </summary>
        public override void AddEventData(Hashtable data)
        {
            base.AddEventData(data);
            data["itemType"] = _itemType;
            data["itemName"] = _itemName;
            data["itemAmount"] = _itemAmount;
            data["cost"] = _cost;
            data["revenue"] = _revenue;
            data["currency"] = _currencyCode;
            data["transactionId"] = _transactionId;
            data["failureReason"] = _failureReason;
        }
    }

    /// <summary>
    /// Install event.
    /// </summary>
    public class InstallEvent : MentorEvent
    {
        public enum InstallType
        {
            New,
            Reactivate,
        }

        public const int TYPE_SIZE = 16;
        /// <summary>
        /// Source allows 256 characters, more than the 64 of the other install fields.
        /// </summary>
        public const int SOURCE_SIZE = 256;
        public const int SUBSOURCE_SIZE = 64;

        private string _type;
        private string _source;
        private string _subsource;

        public InstallEvent(InstallType type, string source, string subsource)
            : base("install")
        {
            // The enum name is lowercased, so New is sent as new and Reactivate as reactivate,
            // both within the TYPE_SIZE of 16.
            _type = FormatString(type.ToString().ToLower(), TYPE_SIZE);
            _source = FormatString(source == null ? string.Empty : source, SOURCE_SIZE);
            _subsource = FormatString(subsource == null ? string.Empty : subsource, SUBSOURCE_SIZE);
        }

        public override void AddEventData(Hashtable data)
        {
            base.AddEventData(data);
            data["type"] = _type;
            data["source"] = _source;
            data["subsource"] = _subsource;
        }
    }

    /// <summary>
    /// The mentor event.
    /// </summary>
    public class MentorEvent
    {
        public const int CURRENCY_SOURCE_SIZE = 64;
        public const int CURRENCY_SUBSOURCE_SIZE = 64;
        public const int CURRENCY_ITEM_TYPE_SIZE = 64;
        public const int CURRENCY_ITEM_NAME_SIZE = 64;

        protected string _eventName;

        /// <summary>
        /// Set by Mentor.SendEvent or SendBatchEvents. AddEventData dereferences it, so building
        /// the data while it is still null throws.
        /// </summary>
        public IMentorUserData userData;

        /// <summary>
        /// Each entry is one Hashtable built by AddCurrencyIn or AddCurrencyOut. The lists start
        /// empty and are written to the payload only when non-empty.
        /// </summary>
        protected List<Hashtable> _currencyIn;
        protected List<Hashtable> _currencyOut;

        protected MentorEvent(string eventName)
        {
            _eventName = eventName;
            _currencyIn = new List<Hashtable>();
            _currencyOut = new List<Hashtable>();
        }

        /// <summary>
        /// Returns an empty string for null, the first fieldSize characters when the input is
        /// longer, and the input itself otherwise. For example, ("abcdef", 4) gives "abcd" and
        /// ("abc", 4) gives "abc".
        /// </summary>
        public string FormatString(string input, int fieldSize)
        {
            if (input == null)
            {
                return string.Empty;
            }

            if (input.Length > fieldSize)
            {
                return input.Substring(0, fieldSize);
            }

            return input;
        }

        /// <summary>
        /// Records one incoming currency entry. Source, subsource, itemType and itemName are cut to
        /// 64 characters, while currencyName, itemSubType and displayName are only null-coalesced.
        /// Calling it twice adds two entries.
        /// </summary>
        public void AddCurrencyIn(string currencyName, int amount, string source, string subsource,
                                                string itemType, string itemSubType, string itemName, int numPurchases, int itemCountPerPurchase, string displayName)
        {
            Hashtable eventData = new Hashtable();
            eventData.Add("currencyName", currencyName == null ? string.Empty : currencyName);
            eventData.Add("amount", amount);
            eventData.Add("source", FormatString(source == null ? string.Empty : source, 64));
            eventData.Add("subsource", FormatString(subsource == null ? string.Empty : subsource, 64));
            eventData.Add("itemType", FormatString(itemType == null ? string.Empty : itemType, 64));
            eventData.Add("itemSubType", itemSubType == null ? string.Empty : itemSubType);
            eventData.Add("itemName", FormatString(itemName == null ? string.Empty : itemName, 64));
            eventData.Add("itemAmount", numPurchases);
            eventData.Add("itemCount", itemCountPerPurchase);
            eventData.Add("itemDisplayName", displayName == null ? string.Empty : displayName);
            _currencyIn.Add(eventData);
        }

        /// <summary>
        /// Same layout as AddCurrencyIn, appended to the outgoing list instead.
        /// </summary>
        public void AddCurrencyOut(string currencyName, int amount, string source, string subsource,
                                                    string itemType, string itemSubType, string itemName, int numPurchases, int itemCountPerPurchase, string displayName)
        {
            Hashtable eventData = new Hashtable();
            eventData.Add("currencyName", currencyName == null ? string.Empty : currencyName);
            eventData.Add("amount", amount);
            eventData.Add("source", FormatString(source == null ? string.Empty : source, 64));
            eventData.Add("subsource", FormatString(subsource == null ? string.Empty : subsource, 64));
            eventData.Add("itemType", FormatString(itemType == null ? string.Empty : itemType, 64));
            eventData.Add("itemSubType", itemSubType == null ? string.Empty : itemSubType);
            eventData.Add("itemName", FormatString(itemName == null ? string.Empty : itemName, 64));
            eventData.Add("itemAmount", numPurchases);
            eventData.Add("itemCount", itemCountPerPurchase);
            eventData.Add("itemDisplayName", displayName == null ? string.Empty : displayName);
            _currencyOut.Add(eventData);
        }

        /// <summary>
        /// Fills data in place: it writes the event name, copies the user stats into a new table
        /// under user, and adds the currency lists that have entries. Overrides call this first and
        /// then add their own keys.
        /// </summary>
        public virtual void AddEventData(Hashtable data)
        {
            data["event"] = _eventName;

            Hashtable userStats = userData.GetUserStats();

            // Missing keys and keys mapped to null both fail here, because Hashtable returns null
            // for an absent key. The exception stops the whole payload.
            if (userStats["id"] == null)
            {
                throw new Exception("User stats are missing required key: id");
            }
            if (userStats["level"] == null)
            {
                throw new Exception("User stats are missing required key: level");
            }

            // A new table is built so the source stats are not modified, and later additions, such
            // as PlayerDataEvent's, land only in this copy.
            Hashtable universalUserStats = new Hashtable();
            // Keys are cast to string by the foreach, so any non-string key throws
            // InvalidCastException.
            foreach (string key in userStats.Keys)
            {
                // Only boxed float values are widened to double; ints, doubles and other types are
                // copied unchanged.
                if (userStats[key] is float)
                {
                    universalUserStats[key] = Convert.ToDouble(userStats[key]);
                }
                else
                {
                    universalUserStats[key] = userStats[key];
                }
            }
            
            data["user"] = universalUserStats;

            if (_currencyIn.Count > 0)
            {
                // The event's own lists are stored by reference, so entries added after the
                // payload is built also appear in it.
                data["currencyIn"] = _currencyIn;
            }

            if(_currencyOut.Count > 0)
            {
                data["currencyOut"] = _currencyOut;
            }
        }

        /// <summary>
        /// Each call starts from an empty table, so repeated calls give separate payloads, apart
        /// from the shared currency lists.
        /// </summary>
        public Hashtable GetEventData()
        {
            Hashtable hashTable = new Hashtable();
            AddEventData(hashTable);

            return hashTable;
        }
    }

    /// <summary>
    /// Player data event.
    /// </summary>
    public class PlayerDataEvent : MentorEvent
    {
        public const int EMAIL_SIZE = 64;
        public const int ADVERTISING_ID_SIZE = 80;
        public const int FACEBOOK_ID_SIZE = 40;
        public const int DEVICE_ID_SIZE = 80;
        public const int DEVICE_MODEL_SIZE = 64;
        public const int DEVICE_OS_SIZE = 64;
        /// <summary>
        /// IP address and locale are capped at 15 characters, which fits a dotted IPv4 address;
        /// longer values are cut.
        /// </summary>
        public const int IP_ADDRESS_SIZE = 15;
        public const int COUNTRY_SIZE = 64;
        public const int LANGUAGE_SIZE = 64;
        public const int LOCALE_SIZE = 15;

        protected string _email;
        protected string _advertisingId;
        protected string _facebookId;
        protected string _deviceId;
        protected string _deviceModel;
        protected string _deviceOS;
        protected string _ipAddress;
        protected string _country;
        protected string _language;
        protected string _locale;

        public PlayerDataEvent(string email, string advertisingId, string facebookId, string deviceId, string deviceModel, string deviceOS, string ipAddress, string country, string language, string locale)
            : base("playerData")
        {
            _email = FormatString(email == null ? string.Empty : email, EMAIL_SIZE);
            _advertisingId = FormatString(advertisingId == null ? string.Empty : advertisingId, ADVERTISING_ID_SIZE);
            _facebookId = FormatString(facebookId == null ? string.Empty : facebookId, FACEBOOK_ID_SIZE);
            _deviceId = FormatString(deviceId == null ? string.Empty : deviceId, DEVICE_ID_SIZE);
            _deviceModel = FormatString(deviceModel == null ? string.Empty : deviceModel, DEVICE_MODEL_SIZE);
            _deviceOS = FormatString(deviceOS == null ? string.Empty : deviceOS, DEVICE_OS_SIZE);
            _ipAddress = FormatString(ipAddress == null ? string.Empty : ipAddress, IP_ADDRESS_SIZE);
            _country = FormatString(country == null ? string.Empty : country, COUNTRY_SIZE);
            _language = FormatString(language == null ? string.Empty : language, LANGUAGE_SIZE);
            _locale = FormatString(locale == null ? string.Empty : locale, LOCALE_SIZE);
        }

        /// <summary>
        /// Unlike the other events, these fields are written into the user table the base created,
        /// not at the top level of data.
        /// </summary>
        public override void AddEventData(Hashtable data)
        {
            base.AddEventData(data);
            // data["user"] is always a Hashtable here, because the base has just assigned it.
            Hashtable userData = data["user"] as Hashtable;
            userData["email"] = _email;
            userData["advertisingId"] = _advertisingId;
            userData["facebookId"] = _facebookId;
            userData["deviceId"] = _deviceId;
            userData["deviceModel"] = _deviceModel;
            userData["deviceOs"] = _deviceOS;
            userData["ipAddress"] = _ipAddress;
            userData["country"] = _country;
            userData["language"] = _language;
            userData["locale"] = _locale;
        }
    }

    /// <summary>
    /// Purchase event.
    /// </summary>
    public class PurchaseEvent : MentorEvent
    {
        public const int CURRENCY_CODE_SIZE = 16;
        public const int TRANSACTION_ID_SIZE = 350;
        public const int ITEM_TYPE_SIZE = 64;
        public const int ITEM_NAME_SIZE = 64;

        protected string _currencyCode;
        protected string _cost;
        protected string _revenue;
        protected string _transactionId;
        protected string _itemType;
        protected string _itemSubType;
        protected string _itemName;
        protected int _numPurchases;
        protected int _itemCountPerPurchase;
        protected string _itemDisplayName;

        /// <summary>
        /// Needs Mentor.Setup to have run, because revenue reads Mentor.Instance.config while the
        /// event is built.
        /// </summary>
        public PurchaseEvent(string currencyCode, float cost, string transactionId, string itemType, string itemSubType, string itemName, int numPurchases, int itemCountPerPurchase, string itemDisplayName)
            : base("purchase")
        {
            _currencyCode = FormatString(currencyCode == null ? string.Empty : currencyCode, CURRENCY_CODE_SIZE);
            _cost = cost.ToString();
            // Revenue keeps the share left after platformRevenueCutPercent: a cost of 10 with a
            // 0.3 cut gives 7, and a 0 cut makes revenue equal to cost.
            _revenue = (cost * (1.0f - Mentor.Instance.config.platformRevenueCutPercent)).ToString();
            _transactionId = FormatString(transactionId == null ? string.Empty : transactionId, TRANSACTION_ID_SIZE);
            _itemType = FormatString(itemType == null ? string.Empty : itemType, ITEM_TYPE_SIZE);
            // The subtype is only null-coalesced, so it is sent at full length.
            _itemSubType = itemSubType == null ? string.Empty : itemSubType;
            _itemName = FormatString(itemName == null ? string.Empty : itemName, ITEM_NAME_SIZE);
            _numPurchases = numPurchases;
            _itemCountPerPurchase = itemCountPerPurchase;
            // Only a null display name falls back to the trimmed item name; an empty string is
            // kept as empty.
            _itemDisplayName = itemDisplayName == null ? _itemName : itemDisplayName;
        }

        public override void AddEventData(Hashtable data)
        {
            base.AddEventData(data);
            data["currency"] = _currencyCode;
            data["cost"] = _cost;
            data["revenue"] = _revenue;
            data["transactionId"] = _transactionId;
            data["itemType"] = _itemType;
            data["itemSubtype"] = _itemSubType;
            data["itemName"] = _itemName;
            data["itemAmount"] = _numPurchases;
            data["itemCount"] = _itemCountPerPurchase;
            data["itemDisplayName"] = _itemDisplayName;
        }
    }

    /// <summary>
    /// Push notification event.
    /// </summary>
    public class PushNotificationEvent : MentorEvent
    {
        public enum NotificationType
        {
            Remote,
            Local,
        }

        /// <summary>
        /// The name allows 128 characters; type and source allow 64.
        /// </summary>
        public const int NOTIFICATION_TYPE_SIZE = 64;
        public const int NOTIFICATION_NAME_SIZE = 128;
        public const int NOTIFICATION_SOURCE_SIZE = 64;

        protected string _notificationType;
        protected string _name;
        protected string _source;

        public PushNotificationEvent(NotificationType notificationType, string name, string source)
        : base("pushNotification")
        {
            _notificationType = FormatString(GetNotificationTypeAsString(notificationType), NOTIFICATION_TYPE_SIZE);
            // ?? gives the same result as the conditional used elsewhere: null becomes empty
            // before trimming.
            _name = FormatString(name ?? string.Empty, NOTIFICATION_NAME_SIZE);
            _source = FormatString(source ?? string.Empty, NOTIFICATION_SOURCE_SIZE);
        }

        public override void AddEventData(Hashtable data)
        {
            base.AddEventData(data);
            data["type"] = _notificationType;
            data["name"] = _name;
            data["source"] = _source;
        }

        /// <summary>
        /// Maps the two enum values to lowercase strings; any other value cast to NotificationType
        /// gives an empty type.
        /// </summary>
        protected string GetNotificationTypeAsString(NotificationType notificationType)
        {
            switch (notificationType)
            {
                case NotificationType.Remote: return "remote";
                case NotificationType.Local: return "local";

                default: return string.Empty;
            }
        }
    }
}
