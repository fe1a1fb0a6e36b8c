/*
 * Highlights the map screen's event button and holds the plot point until it is clicked. Without a
 * dim overlay the live button from the map screen's event container is used. With one, the event
 * button from DimScreen's original prefab is used. The button's Animator, if any, is set to
 * Glowing. A click puts it back to Normal, clears ignoreTaps and ends the per-frame wait, then the
 * listener, dim and floating finger are removed.
 */
namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    using System.Collections;
    using Attributes;
    using UnityEngine;
    using RalleTo;

    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Event Button")]
    public class HighlightEventButton : PlotPointAction
    {
        public HighlightEventButton()
        {
        }

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject buttonPrefab = null;
            UnityEngine.UI.Button button = null;
            Animator animator = null;
            bool complete = false;

            // The lambda reads animator when it runs, not when it is created, so it sees the value
            // assigned further down.
            UnityEngine.Events.UnityAction StopGlow = () =>
            {
                if (null != animator)
                {
                    animator.SetTrigger("Normal");
                }
            plotPoint.ignoreTaps = false; complete = true; };


            if (PlotPointDialog.dimScreen == null)
            {
                button = ScreenManager.instance.mapScreen.eventButtonContainer.GetComponent<UnityEngine.UI.Button>();
            }
            else
            {
                var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                buttonPrefab = dimScreen.GetOriginalEventButtonPrefab();
                button = buttonPrefab.GetComponent<EventButton>().GetEventButton();
            }

            animator = button.GetComponent("Animator") as Animator;
            if (null != animator)
            {
                animator.SetTrigger("Glowing");
            }

            // From here ignoreTaps stays true until the listener runs, and the listener is the
            // only place that clears it.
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
        }
    }
}
