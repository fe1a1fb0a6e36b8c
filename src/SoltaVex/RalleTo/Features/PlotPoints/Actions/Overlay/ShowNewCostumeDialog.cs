/*
 * Coroutine that opens the new costume dialog with the configured costume and blocks plot point
 * taps only until the dialog is set up. It does not wait for the player to close the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Show/New Costume Dialog")]
    public class ShowNewCostumeDialog : PlotPointAction
    {
        [SerializeField]
        [WeakReference]
        AssetReferenceCostumeData _costumeDataReference;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            plotPoint.ignoreTaps = true;
            bool complete = false;

            // complete is set inside the load callback, so the step ends as soon as the dialog has
            // been shown.
            ScreenManager.instance.ShowDialogAsync<NewCostumeDialog>("NewCostumeDialog", true, false, (NewCostumeDialog dialog) =>
            {
                dialog.Show(_costumeDataReference.asset);

                plotPoint.ignoreTaps = false;
                complete = true;
            });

            yield return new WaitUntil(() => complete);
        }
    }
}
