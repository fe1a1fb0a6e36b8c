/*
 * Wraps buying customers for one business as a simulator input action: Refresh prices it through
 * the multi-buy service and marks it available only for a purchased, built business the player can
 * afford, and Perform does the purchase.
 */
namespace SoltaVex.Simulator
{
    public class AddCustomersBusinessAction : BaseInputAction
    {
        Business _business;

        public AddCustomersBusinessAction(Business biz) : base(Category.BusinessAddCustomers, ConditionType.CashCost, ConditionBehavior.Dynamic)
        {
            _business = biz;
        }

        public override bool Refresh()
        {
            bool old = available;

            int multicount = 0;
            // The count returned through multicount is discarded; only the price is kept, in
            // costCash.
            costCash = MultiBuyService.instance.GetCost(_business, false, ref multicount);

            available = _business.purchased && _business.isBuilt && UserData.current.cash >= costCash;

            return old != available;
        }

        public override void Perform()
        {
            SimulatedBusiness.BuyCustomers(_business);
        }
    }

}
