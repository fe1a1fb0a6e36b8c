/*
 * Coroutine that waits for ScreenManager to report an UpgradeCostumeDialog, then blocks plot point
 * taps until that dialog's upgrade button is clicked. Afterwards it removes its listener, lifts
 * any dim and destroys the floating finger. It has no dim-screen branch for finding the button.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Upgrade Costume Button")]
    public class HighlightUpgradeCostumeButton : PlotPointAction
    {
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            UpgradeCostumeDialog parentDialog = null;
            ScreenManager.instance.WaitForDialog<UpgradeCostumeDialog>(dialog => { parentDialog = dialog; });
            // The WaitForDialog callback fills parentDialog, and WaitUntil checks it once per
            // frame.
            yield return new WaitUntil(() => parentDialog != null);

            // Read only after the wait, so the dialog is known to exist at this point.
            Button button = parentDialog.upgradeButton.button;

            bool complete = false;
            UnityAction StopGlow = delegate
            {
                complete = true;
            };

            plotPoint.ignoreTaps = true;
            button.onClick.AddListener(StopGlow);

            yield return new WaitUntil(() => complete);

            button.onClick.RemoveListener(StopGlow);
            // Here ignoreTaps is cleared after the wait ends, not inside StopGlow as the other
            // highlight actions do.
            plotPoint.ignoreTaps = false;

            if(PlotPointDialog.dimScreen != null)
            {
                DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                dimScreen.removeDim();
            }

            if (PlotPointDialog.floatingFinger != null)
            {
                GameObject.Destroy(PlotPointDialog.floatingFinger);
                PlotPointDialog.floatingFinger = null;
            }
        }
    }
}
