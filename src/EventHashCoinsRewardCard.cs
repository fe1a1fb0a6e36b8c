/*
 * Writes a hash-coins crate item's maximum reward quantity into the card's single label as "x"
 * plus the formatted number; any other item class leaves the label as it was.
 */
using TMPro;
using UnityEngine;

public class EventHashCoinsRewardCard : EventRewardCard
{
    [HeaderAttribute("Event Hash Coins Reward Card Settings")]
    [SerializeField] private TextMeshProUGUI _quantityText;

    protected override void OnInitialize(CrateItemDataBase crateItem, bool locked)
    {
        HashCoinsCrateItemData hashCoinsCrateItem = crateItem as HashCoinsCrateItemData;
        if (hashCoinsCrateItem != null)
        {
            double quantity = hashCoinsCrateItem.GetMaxRewardQuantity();
            // The formatting arguments match the other event reward cards, so all quantities on
            // event cards read the same way.
            string formattedQuantity = FormattingUtilities.GetFormattedNumber(quantity, true, true, 2, true);
            _quantityText.text = string.Format("x{0}", formattedQuantity);
        }
    }
}
