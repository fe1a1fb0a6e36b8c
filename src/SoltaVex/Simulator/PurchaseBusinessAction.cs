/*
 * Offers buying one business: Refresh prices it at the business's buying cost and marks it
 * available only when it is neither purchased nor built and cash covers the price; Perform calls
 * SimulatedBusiness.Purchase.
 */
namespace SoltaVex.Simulator
{
    public class PurchaseBusinessAction : BaseInputAction
    {
        Business _business;

        public PurchaseBusinessAction(Business biz) : base(Category.BusinessPurchase, ConditionType.CashCost, ConditionBehavior.Dynamic)
        {
            _business = biz;
        }

        public override bool Refresh()
        {
            bool old = available;

            costCash = _business.businessDataBase.buyingCost;

            // With BuildBusinessAction this sets the order: purchase, then build, then customers
            // and upgrades, which both need purchased and built.
            available = !_business.purchased && !_business.isBuilt && UserData.current.cash >= costCash;

            return old != available;
        }

        public override void Perform()
        {
            SimulatedBusiness.Purchase(_business);
        }
    }

}
