/*
 * Fills an event reward card for a card-type crate item. It first writes the item's maximum reward
 * quantity, as "x" plus the formatted number, into every assigned quantity label. It then shows
 * one of three card displays (business, character or costume), chosen by the upgradeable type of
 * the item's asset. The chosen display is set up in permanent content mode with no progress
 * display.
 */
using TMPro;
using UnityEngine;

public class EventCardRewardCard : EventRewardCard
{
    [HeaderAttribute("Event Card Reward Card Settings")]
    [SerializeField] private EventRewardCharacterCardDisplay _characterCard;
    [SerializeField] private EventRewardBusinessCardDisplay _businessCard;
    [SerializeField] private EventRewardCostumeCardDisplay _costumeCard;
    [SerializeField] private TextMeshProUGUI[] _cardQuantityTexts;

    protected override void OnInitialize(CrateItemDataBase crateItem, bool locked)
    {
        foreach (var quantityText in _cardQuantityTexts)
        {
            // Null slots in the label array are skipped, so empty entries left in the inspector
            // don't throw.
            if (quantityText != null)
            {
                // The quantity is the same for every label; it is only read again on each pass.
                double quantity = crateItem.GetMaxRewardQuantity();
                string formattedQuantity = FormattingUtilities.GetFormattedNumber(quantity, true, true, 2, true);
                quantityText.text = string.Format("x{0}", formattedQuantity);
            }
        }

        // A crate item of any other class casts to null, and no display is shown, hidden or set
        // up.
        CardCrateItemData cardCrateItem = crateItem as CardCrateItemData;
        if (cardCrateItem != null)
        {
            // An upgradeable type outside these three cases matches nothing, so all three displays
            // keep their previous active state.
            switch (cardCrateItem.asset.GetAssociatedUpgradeableType())
            {
                case UpgradeableType.Business:
                    _businessCard.gameObject.SetActive(true);
                    _characterCard.gameObject.SetActive(false);
                    _costumeCard.gameObject.SetActive(false);
                    // The asset is cast to the data type that matches this case before it is
                    // handed to the display.
                    _businessCard.Setup(cardCrateItem.asset as BusinessData, CardProgressDisplayMode.NONE, UserData.Content.Permanent);
                    break;
                case UpgradeableType.Character:
                    _businessCard.gameObject.SetActive(false);
                    _characterCard.gameObject.SetActive(true);
                    _costumeCard.gameObject.SetActive(false);
                    _characterCard.Setup(cardCrateItem.asset as CharacterData, CardProgressDisplayMode.NONE, UserData.Content.Permanent);
                    break;
                case UpgradeableType.Costume:
                    _businessCard.gameObject.SetActive(false);
                    _characterCard.gameObject.SetActive(false);
                    _costumeCard.gameObject.SetActive(true);
                    _costumeCard.Setup(cardCrateItem.asset as CostumeData, CardProgressDisplayMode.NONE, UserData.Content.Permanent);
                    break;
            }
        }
    }
}
