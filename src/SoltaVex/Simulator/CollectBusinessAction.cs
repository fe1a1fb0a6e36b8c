/*
 * Offers collecting production from one business whenever it has cash waiting: Refresh reads
 * IsCashWaiting, Perform calls CollectProduction, and the business property exposes the wrapped
 * business.
 */
namespace SoltaVex.Simulator
{
    public class CollectBusinessAction : BaseInputAction
    {
        Business _business;

        public CollectBusinessAction(Business biz) : base(Category.Collection, ConditionType.ExternalConstraint, ConditionBehavior.Fixed)
        {
            _business = biz;
        }

        public Business business { get { return _business; } }

        public override bool Refresh()
        {
            bool old = available;

            available = _business.IsCashWaiting();

            return old != available;
        }

        public override void Perform()
        {
            SimulatedBusiness.CollectProduction(_business);
        }
    }

}
