/*
 * Offers claiming a goal: Refresh mirrors GoalService's hasClaimableGoal and reports whether it
 * changed; Perform runs SimulatedGoal.Collect, which claims the goal and pays its reward.
 */
namespace SoltaVex.Simulator
{
    public class ClaimGoalAction : BaseInputAction
    {
        public ClaimGoalAction() : base(Category.Collection, ConditionType.ExternalConstraint, ConditionBehavior.Fixed)
        {

        }

        public override bool Refresh()
        {
            bool old = available;

            available = GoalService.instance.hasClaimableGoal;

            return old != available;
        }

        public override void Perform()
        {
            SimulatedGoal.Collect();
        }
    }

}
