/*
 * Offers the timed free trunk: Refresh makes it available once the free-crate timer has run out,
 * provided the season store lists a timer crate, and Perform opens the timer crates in that list
 * and then resets the timer.
 */
using System.Linq;

namespace SoltaVex.Simulator
{
    public class CollectFreeTrunkAction : BaseInputAction
    {
        public CollectFreeTrunkAction() : base(Category.Collection, ConditionType.ExternalConstraint, ConditionBehavior.Fixed)
        {
        }

        public override bool Refresh()
        {
            bool old = available;

            var storeTrunks = SeasonService.instance.currentSeasonData.storeTrunkCrates;

            // If the list is null or holds no timer crate, available keeps its previous value
            // instead of being cleared.
            if (storeTrunks != null)
            {
                var timed = storeTrunks.Find(x => x.crateData.crateType == CrateType.Timer);

                if(timed != null)
                {
                    available = UserData.current.timeUntilFreeCrate.TotalSeconds <= 0;
                }
            }

            return old != available;
        }

        public override void Perform()
        {
            var storeTrunks = SeasonService.instance.currentSeasonData.storeTrunkCrates;

            // Refresh only checks that one timer crate exists, while this opens every timer crate,
            // so two listed timer crates would both open.
            var enumer = from x in storeTrunks
                         where x.crateData.crateType == CrateType.Timer
                         select x;

            foreach(var trunk in enumer)
            {
                SimulatedCrate.SimulateCrateOpened(trunk.crateData, "free trunk: " + trunk.crateData.displayName + " timer");
            }

            UserData.current.ResetFreeTrunkCrateTimer();
        }
    }
}
