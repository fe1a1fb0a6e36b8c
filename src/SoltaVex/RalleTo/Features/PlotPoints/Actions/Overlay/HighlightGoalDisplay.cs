/*
 * Makes the player tap the claim button of the goal display item that matches a serialized goal
 * target asset. Without a dim overlay the button comes from the map screen's goal display item for
 * that asset. With one, DimScreen supplies the original goal target button prefab for the same
 * asset. No animation is triggered. The click clears ignoreTaps and ends the per-frame wait, then
 * the listener, dim and floating finger are removed.
 */
using SoltaVex.Services.AssetManagement;
using UnityEngine.Serialization;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    using System.Collections;
    using Attributes;
    using UnityEngine;
    using RalleTo;

    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Goal Display")]
    public class HighlightGoalDisplay : PlotPointAction
    {
        /// <summary>
        /// This goal target asset is the key for both the live display item and the overlay's
        /// button prefab.
        /// </summary>
        [SerializeField] [WeakReference] [FormerlySerializedAs("_targetGoalTargetDataAssetreference")] private AssetReferenceGoalTargetData _goalTargetDataAssetReference = null;

        public HighlightGoalDisplay()
        {
        }

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject buttonPrefab = null;
            UnityEngine.UI.Button button = null;
            bool complete = false;

            UnityEngine.Events.UnityAction StopGlow = () =>
                                                      { plotPoint.ignoreTaps = false; complete = true; };

            MapScreen mapScreen = ScreenManager.instance.mapScreen;
            GoalDisplay goalDisplay = mapScreen.goalDisplay;
            // The lookup runs in both branches, but its result is used only when there is no dim
            // overlay.
            GoalDisplayItem goalDisplayItem = goalDisplay.GetGoalDisplayFromData(_goalTargetDataAssetReference.asset);
            if (PlotPointDialog.dimScreen == null)
            {
                button = goalDisplayItem.claimButton.GetComponent<UnityEngine.UI.Button>();
            }
            else
            {
                var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                buttonPrefab = dimScreen.GetOriginalGoalTargetButtonPrefab(_goalTargetDataAssetReference.asset);
                // The Button is fetched by its type-name string, and the as-cast gives null if the
                // component found is not a UnityEngine.UI.Button.
                button = buttonPrefab.GetComponent("Button") as UnityEngine.UI.Button;
            }

            plotPoint.ignoreTaps = true;
            button.onClick.AddListener(StopGlow);

            // The loop polls once per frame, and only the click listener setting complete lets it
            // exit.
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
        }
    }
}
