/*
 * Shows a costume crate item by handing its costume data to the costume display's one-argument
 * Setup; any other item class leaves the card untouched.
 */
using TMPro;
using UnityEngine;

public class EventCostumeRewardCard : EventRewardCard
{
    [HeaderAttribute("Event Costume Reward Card Settings")]
    [SerializeField] private EventRewardCostumeCardDisplay _costumeCard;

    protected override void OnInitialize(CrateItemDataBase crateItem, bool locked)
    {
        CostumeCrateItemData costumeCrateItem = crateItem as CostumeCrateItemData;
        if (costumeCrateItem != null)
        {
            _costumeCard.Setup(costumeCrateItem.costumeData);
        }
    }
}
