/*
 * Offers watching a video ad whenever no ad bonus is active; the constructor calls Refresh once so
 * available starts out correct, and Perform calls SimulatedAds.Watch.
 */
namespace SoltaVex.Simulator
{
    public class VideoAdsAction : BaseInputAction
    {
        public VideoAdsAction() : base(Category.VideoAds, ConditionType.ExternalConstraint, ConditionBehavior.Fixed)
        {
            Refresh();
        }

        public override bool Refresh()
        {
            bool old = available;

            available = !DataManager.instance.adBonusData.IsBonusActive();

            return old != available;
        }

        public override void Perform()
        {
            SimulatedAds.Watch();
        }
    }
}
