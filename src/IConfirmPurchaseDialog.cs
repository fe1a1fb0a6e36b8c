using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog that confirms a purchase with one buy button. Tutorial overlays find it in the dialog
/// container to dim, highlight or point at that button, and match it to the item it sells by
/// its data.
/// </summary>
public interface IConfirmPurchaseDialog
{
    Button buyButton { get; }

    GameObject buyButtonObject { get; }

    /// <summary>
    /// The item the dialog sells.
    /// </summary>
    object data { get; }

    /// <summary>
    /// True when the dialog sells the given item.
    /// </summary>
    bool CompareData(object data);
}
