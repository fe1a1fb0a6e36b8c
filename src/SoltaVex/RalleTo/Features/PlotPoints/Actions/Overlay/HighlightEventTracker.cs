/*
 * Makes the player tap the info button of the reward tracker in the map screen's goal display.
 * Without a dim overlay the live tracker's infoButton is used. With one, the infoButton of the
 * RewardTrackerDisplay on DimScreen's original prefab is used. Glowing starts the highlight. A
 * click resets it to Normal, clears ignoreTaps and ends the per-frame wait. Cleanup removes the
 * listener, dim and floating finger, and then lowers the live tracker's reward layer.
 */
namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    using System.Collections;
    using Attributes;
    using UnityEngine;
    using RalleTo;

    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Event Tracker")]
    public class HighlightEventTracker : PlotPointAction
    {
        public HighlightEventTracker()
        {
        }

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject eventTrackerPrefab = null;
            UnityEngine.UI.Button button = null;
            Animator animator = null;
            bool complete = false;

            UnityEngine.Events.UnityAction StopGlow = () =>
            {
                if (null != animator)
                {
                    animator.SetTrigger("Normal");
                }
                plotPoint.ignoreTaps = false;
                complete = true;
            };

            // goalDisplay is read before the branch because the final step uses the live tracker
            // in both branches.
            MapScreen mapScreen = ScreenManager.instance.mapScreen;
            GoalDisplay goalDisplay = mapScreen.goalDisplay;
            RewardTrackerDisplay eventTracker = goalDisplay.rewardTracker;
            if (PlotPointDialog.dimScreen == null)
            {
                button = eventTracker.infoButton;
            }
            else
            {
                var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                eventTrackerPrefab = dimScreen.GetOriginalEventTrackerPrefab();
                button = eventTrackerPrefab.GetComponent<RewardTrackerDisplay>().infoButton;
            }

            // GetComponent by the string "Animator" returns a Component, so the as-cast yields
            // either an Animator or null.
            animator = button.GetComponent("Animator") as Animator;
            if (null != animator)
            {
                animator.SetTrigger("Glowing");
            }

            plotPoint.ignoreTaps = true;
            button.onClick.AddListener(StopGlow);

            while (!complete)
            {
                yield return null;
            }

            if (button != null)
            {
                button.onClick.RemoveListener(StopGlow);
            }

            if (PlotPointDialog.dimScreen != null)
            {
                var dimScreenRemove = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                dimScreenRemove.removeDim();
            }

            if (PlotPointDialog.floatingFinger != null)
            {
                UnityEngine.Object.Destroy(PlotPointDialog.floatingFinger);
                PlotPointDialog.floatingFinger = null;
            }

            // Called with false on the live tracker, after the dim is removed, whichever button
            // was highlighted.
            goalDisplay.rewardTracker.ElevateRewardLayer(false);
        }
    }
}
