/*
 * Records a cash-out analytics event, named "eventCashOut" for time-limited event cash and
 * "cashOut" otherwise. The amount becomes a three-decimal base string plus an integer exponent.
 * Source, subsource and item descriptors are null-checked and formatted with 64, and AddEventData
 * copies all of them into the table.
 */
using System.Collections;

using UnityEngine;

public class TPBCashOutEvent : TPBMentorEvent
{
    private string _amountBase;
    private int    _amountExp;
    private string _source;
    private string _subSource;
    private string _itemType;
    private string _itemName;
    private int    _itemAmount;

    public TPBCashOutEvent(double amount, string source, string subsource, string itemType, string itemName, int itemAmount, bool isTimeLimitedEventCash = false)
        : base(string.Empty)
    {
        // The base constructor receives an empty name, which Initialize overwrites through the
        // inherited _eventName.
        Initialize(amount, source, subsource, itemType, itemName, itemAmount, isTimeLimitedEventCash ? "eventCashOut" : "cashOut");
    }

    private void Initialize(double amount, string source, string subsource, string itemType, string itemName, int itemAmount, string eventName)
    {
        int amountExp = 0;
        // The float base and the out exponent are stored separately, with the base printed to
        // three decimals.
        float amountBase = TPBMentorEvent.SplitDoubleIntoComponents(amount, out amountExp);

        _eventName  = eventName;
        _amountBase = string.Format("{0:F3}", amountBase);
        _amountExp  = amountExp;
        // Each null descriptor becomes an empty string before FormatString.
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
