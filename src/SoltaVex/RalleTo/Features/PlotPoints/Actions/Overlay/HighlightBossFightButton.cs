/*
 * Plot-point action that makes the map screen's boss fight button glow and holds the plot point
 * until that button is clicked. A click listener sends the animator back to Normal, clears
 * ignoreTaps and sets a local flag that the coroutine polls. After that the listener is removed,
 * and any dim overlay and floating finger stored on PlotPointDialog are cleared.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Boss Fight Button")]
    public class HighlightBossFightButton : PlotPointAction
    {
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            Button button = ScreenManager.instance.mapScreen.goalDisplay.bossFightButton;
            Animator animator = button.GetComponent<Animator>();

            bool complete = false;
            UnityEngine.Events.UnityAction StopGlow = delegate ()
            {
                animator.SetTrigger("Normal");
                plotPoint.ignoreTaps = false;
                complete = true;
            };

            animator.SetTrigger("Glowing");
            plotPoint.ignoreTaps = true;
            button.onClick.AddListener(StopGlow);

            yield return new WaitUntil(() => complete == true);

            button.onClick.RemoveListener(StopGlow);

            if(PlotPointDialog.dimScreen != null)
            {
                DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                dimScreen.removeDim();
            }

            if(PlotPointDialog.floatingFinger != null)
            {
                Destroy(PlotPointDialog.floatingFinger);
                // Destroy takes effect at the end of the frame, so the static is nulled right away
                // and later null checks in other actions see no finger.
                PlotPointDialog.floatingFinger = null;
            }
        }
    }
}
