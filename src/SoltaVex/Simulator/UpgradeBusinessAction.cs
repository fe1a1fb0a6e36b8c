/*
 * Offers upgrading one business that is purchased and built: Refresh fetches its upgrade costs,
 * stores them, and marks the action available only when cash, liquor and owned cards all cover
 * them; Perform calls SimulatedBusiness.Upgrade.
 */
namespace SoltaVex.Simulator
{
    public class UpgradeBusinessAction : BaseInputAction
    {
        Business _business;

        public UpgradeBusinessAction(Business biz) : base(Category.Upgrade, ConditionType.CashCost | ConditionType.LiquorCost | ConditionType.CardCost, ConditionBehavior.Dynamic)
        {
            _business = biz;
        }

        public override bool Refresh()
        {
            bool old = available;

            // Reset first so that an unbuilt business or null costs leave the action unavailable;
            // in those cases the cost properties keep their previous values.
            available = false;

            if (_business.isBuilt && _business.purchased)
            {
                UpgradeCosts costs = _business.GetUpgradeCosts();
               
                if (costs != null)
                {
                    costCards = costs.cards;
                    costCash = costs.cash;
                    costLiquor = costs.liquor;

                    // For example, costs of 100 cash, 0 liquor and 5 cards need at least 100 cash
                    // and 5 owned cards.
                    available = UserData.current.cash >= costCash && UserData.current.liquors >= costLiquor && _business.GetNumberOfOwnedCards() >= costCards;
                }
            }
             
            return available != old;
        }

        public override void Perform()
        {
            SimulatedBusiness.Upgrade(_business);
        }
    }

}
