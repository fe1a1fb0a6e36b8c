/*
 * Makes the player tap the yes button of an end-season dialog, and holds the plot point until they
 * do. Without a dim overlay it scans the dialog container once per frame until a child has an
 * EndSeasonDialog. With an overlay it asks DimScreen for the original end-season button instead. A
 * click listener clears ignoreTaps and ends the wait. The listener is then removed, the dim is
 * lifted and the shared floating finger is destroyed and cleared.
 */
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    using System.Collections;
    using Attributes;

    [PlotPointListedAction("Overlay Actions/Highlight/Highlight End Season Dialog Button")]
    public class HighlightEndSeasonDialogButton : PlotPointAction
    {
        public HighlightEndSeasonDialogButton()
        {
        }

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            EndSeasonDialog endSeasonDialog = null;
            UnityEngine.UI.Button button = null;

            if (PlotPointDialog.dimScreen == null)
            {
                bool isDialogFound = false;
                // The scan repeats once per frame until the dialog exists. The break only leaves
                // the foreach, so the while ends after one more yielded frame, once the flag is
                // seen.
                while (!isDialogFound)
                {
                    foreach (Transform child in ScreenManager.instance.dialogContainer.transform)
                    {
                        endSeasonDialog = child.gameObject.GetComponent<EndSeasonDialog>();
                        if (endSeasonDialog != null)
                        {
                            button = endSeasonDialog.yesButton.GetComponent<UnityEngine.UI.Button>();
                            isDialogFound = true;
                            break;
                        }
                    }
                    yield return null;
                }
            }
            else
            {
                var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                button = dimScreen.GetOriginalEndSeasonDialogButton().GetComponent<UnityEngine.UI.Button>();
            }


            if (button != null)
            {
                bool complete = false;

                // complete is a captured local, so the click is the only thing that releases the
                // polling loop below.
                UnityEngine.Events.UnityAction StopGlow = () =>
                { plotPoint.ignoreTaps = false; complete = true; };

                plotPoint.ignoreTaps = true;
                button.onClick.AddListener(StopGlow);

                while (!complete)
                { yield return null; }    

                // Cleanup runs only after the click. floatingFinger is static on PlotPointDialog,
                // so it is nulled as well as destroyed, and later actions find no finger.
                if (button != null) { button.onClick.RemoveListener(StopGlow); }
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
}
