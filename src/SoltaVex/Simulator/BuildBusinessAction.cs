/*
 * Offers building one business: Refresh uses the business's buying cost as the cash price and
 * marks the action available only when the business is purchased, not yet built and affordable;
 * Perform calls SimulatedBusiness.Build.
 */
namespace SoltaVex.Simulator
{
    public class BuildBusinessAction : BaseInputAction
    {
        Business _business;

        public BuildBusinessAction(Business biz) : base(Category.Build, ConditionType.CashCost, ConditionBehavior.Dynamic)
        {
            _business = biz;
        }

        public override bool Refresh()
        {
            bool old = available;

            costCash = _business.businessDataBase.buyingCost;
            available = _business.purchased && !_business.isBuilt && UserData.current.cash >= costCash;

            return old != available;
        }

        public override void Perform()
        {
            SimulatedBusiness.Build(_business);
        }
    }

}
