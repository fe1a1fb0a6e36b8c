/*
 * Coroutine that waits until ScreenManager reports a dialog matching the configured prefab's name,
 * then finds the first UpgradeButton beneath that dialog and calls MakeFree on it. If the dialog
 * has no such button, it logs an error and ends.
 */
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Misc/Make Upgrade Free")]
    public class MakeUpgradeFree : PlotPointAction
    {
        [SerializeField]
        [WeakReference]
        private AssetReferencePrefab _dialogPrefab;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            DialogBase parentDialog = null;
            // The dialog is matched by the prefab asset's name, so the prefab reference has to
            // resolve before this call.
            ScreenManager.instance.WaitForDialog(_dialogPrefab.asset.name, dialog => { parentDialog = dialog; });
            yield return new WaitUntil(() => parentDialog != null);

            UpgradeButton button = parentDialog.GetComponentInChildren<UpgradeButton>();
            if (!button)
            {
                Debug.LogError("Could not find UpgradeButtonLarge component anywhere in dialog: " + parentDialog.name);
                yield break;
            }

            button.MakeFree();
        }
    }
}
