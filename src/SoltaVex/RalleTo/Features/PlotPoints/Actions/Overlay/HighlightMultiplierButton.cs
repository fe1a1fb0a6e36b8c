/*
 * Highlights the map screen's multiplier button and waits for the player to click it. Without a
 * dim overlay the live button is used. With one, the Button on DimScreen's original multiplier
 * prefab is used. Glowing starts the highlight, and the click sets Normal, clears ignoreTaps and
 * ends the per-frame wait. The listener, dim and floating finger are then removed.
 */
namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    using System.Collections;
    using Attributes;
    using UnityEngine;
    using RalleTo;

    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Multiplier Button")]
    public class HighlightMultiplierButton : PlotPointAction
    {
        public HighlightMultiplierButton()
        {
        }

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject buttonPrefab = null;
            UnityEngine.UI.Button button = null;
            Animator animator = null;
            bool complete = false;

            // The lambda is created before the button is known. It captures animator by reference,
            // and the variable is filled in below.
            UnityEngine.Events.UnityAction StopGlow = () =>
            {
                animator.SetTrigger("Normal");
            plotPoint.ignoreTaps = false;
            complete = true;
            };


            if (PlotPointDialog.dimScreen == null)
            {
                button = ScreenManager.instance.mapScreen.multiplierButton.GetComponent<UnityEngine.UI.Button>();
            }
            else
            {
                var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                buttonPrefab = dimScreen.GetOriginalMultiplierButtonPrefab();

                button = buttonPrefab.GetComponent("Button") as UnityEngine.UI.Button;
            }

            // A string lookup returns a Component, so the as-cast gives either an Animator or
            // null.
            animator = button.GetComponent("Animator") as Animator;
            animator.SetTrigger("Glowing");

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
