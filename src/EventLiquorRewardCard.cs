/*
 * Writes a liquors crate item's maximum reward quantity into the card's single label as "x" plus
 * the formatted number; any other item class leaves the label as it was.
 */
using TMPro;
using UnityEngine;

public class EventLiquorRewardCard : EventRewardCard
{
    [HeaderAttribute("Event Liquor Reward Card Settings")]
    [SerializeField] private TextMeshProUGUI _quantityText;

    protected override void OnInitialize(CrateItemDataBase crateItem, bool locked)
    {
        LiquorsCrateItemData liquorsCrateItem = crateItem as LiquorsCrateItemData;
        if (liquorsCrateItem != null)
        {
            double quantity = liquorsCrateItem.GetMaxRewardQuantity();
            // The formatting arguments match the other event reward cards, so quantities look
            // alike across card types.
            string formattedQuantity = FormattingUtilities.GetFormattedNumber(quantity, true, true, 2, true);
            _quantityText.text = string.Format("x{0}", formattedQuantity);
        }
    }
}
