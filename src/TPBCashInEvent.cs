/*
 * Records a cash-in analytics event, named "eventCashIn" for time-limited event cash and "cashIn"
 * otherwise. The amount is split into a three-decimal base string and an integer exponent. The
 * other descriptors are null-checked and formatted with a limit of 64, and AddEventData copies
 * everything into the table.
 */
using System.Collections;
using UnityEngine;

public class TPBCashInEvent : TPBMentorEvent
{
    private string _amountBase;
    private int    _amountExp;
    private string _source;
    private string _subSource;
    private string _itemType;
    private string _itemName;
    private int    _itemAmount;



    /// <summary>
    /// An empty name goes to the base constructor, and Initialize then replaces the inherited
    /// _eventName according to the flag.
    /// </summary>
    public TPBCashInEvent(double amount, string source, string subsource, string itemType, string itemName, int itemAmount, bool isTimeLimitedEventCash = false)
        : base(string.Empty)
    {
        Initialize(amount, source, subsource, itemType, itemName, itemAmount, isTimeLimitedEventCash ? "eventCashIn" : "cashIn");
    }

    private void Initialize(double amount, string source, string subsource, string itemType, string itemName, int itemAmount, string eventName)
    {
        int amountExp = 0;
        // The base comes back as a float and the exponent through the out parameter, and "F3" then
        // keeps three decimals of the base.
        float amountBase = TPBMentorEvent.SplitDoubleIntoComponents(amount, out amountExp);

        _eventName  = eventName;
        _amountBase = string.Format("{0:F3}", amountBase);
        _amountExp  = amountExp;
        // Each null descriptor is replaced by an empty string before FormatString.
        _source     = FormatString(source    == null ? string.Empty : source,    64);
        _subSource  = FormatString(subsource == null ? string.Empty : subsource, 64);
        _itemType   = FormatString(itemType  == null ? string.Empty : itemType,  64);
        _itemName   = FormatString(itemName  == null ? string.Empty : itemName,  64);
        _itemAmount = itemAmount;
    }

    public override void AddEventData(Hashtable data)
    {
        base.AddEventData(data);

        data["amount_base"] = _amountBase;
        data["amount_exp"]  = _amountExp;
        data["source"]      = _source;
        data["subsource"]   = _subSource;
        data["item_type"]   = _itemType;
        data["item_name"]   = _itemName;
        data["item_amount"] = _itemAmount;
    }
}
