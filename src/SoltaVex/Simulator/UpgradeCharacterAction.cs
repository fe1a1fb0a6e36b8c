/*
 * Offers upgrading one character, identified by its data: Refresh checks that the character is
 * unlocked, looks up the user's Character instance, records its card, cash and liquor upgrade
 * costs, and marks the action available when all three are covered. Perform looks the instance up
 * again and calls SimulatedCharacter.Upgrade.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public class UpgradeCharacterAction : BaseInputAction
    {
        CharacterData _characterData;

        public UpgradeCharacterAction(CharacterData biz) : base(Category.Upgrade, ConditionType.CashCost | ConditionType.LiquorCost | ConditionType.CardCost, 
            ConditionBehavior.Dynamic)
        {
            _characterData = biz;
        }

        public override bool Refresh()
        {
            bool old = available;

            // Cleared first, so a locked character stays unavailable and keeps its previous cost
            // values.
            available = false;

            if (UserData.current.IsUnlocked(UpgradeableType.Character, _characterData))
            {
                Character ch = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, _characterData);
                UpgradeCosts costs = ch.GetUpgradeCosts();

                costCards = costs.cards;
                costCash = costs.cash;
                costLiquor = costs.liquor;

                available = UserData.current.cash >= costCash && UserData.current.liquors >= costLiquor && ch.GetNumberOfOwnedCards() >= costCards;
            }

            return available != old;
        }

        public override void Perform()
        {
            // The instance is looked up at perform time, not kept from Refresh.
            SimulatedCharacter.Upgrade(UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, _characterData));
        }
    }

}
