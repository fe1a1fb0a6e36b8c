/*
 * Offers buying auto-collect for one business: Refresh marks it available only while the business
 * lacks auto-collect and the current season has active data for its business data that allows the
 * purchase, and Perform hands off to SimulatedBusiness.Automate.
 */
namespace SoltaVex.Simulator
{
    public class AutomateBusinessAction : BaseInputAction
    {
        Business _business;

        public AutomateBusinessAction(Business biz) : base(Category.BusinessAutoCollect, ConditionType.CashCost | ConditionType.CharacterRequirement, ConditionBehavior.Dynamic)
        {
            _business = biz;
        }

        public override bool Refresh()
        {
            bool old = available;

            available = !_business.hasAutoCollect;

            if (available)
            {
                ActiveBusinessData active = SeasonService.instance.currentSeasonData.GetActiveBusinessData(_business.businessData);

                // A business with no active data this season gets null here, which keeps the
                // action unavailable.
                available = active != null && active.canPurchaseAutoCollect;
            }

            return old != available;
        }

        public override void Perform()
        {
            SimulatedBusiness.Automate(_business);
        }
    }

}
