/*
 * Plot-point action that waits for the business upgrade screen, finds the panel item for the
 * configured business data and holds until that item's renovate button is clicked. Unlike the glow
 * actions it sets no animator trigger and only toggles ignoreTaps around the wait. When no panel
 * item is found, complete is set at once and the action goes straight to cleanup without waiting.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.Services.AssetManagement;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Business Card")]
    public class HighlightBusinessCard : PlotPointAction
    {
        /// <summary>
        /// Business whose panel item is targeted, and its asset is read in both lookup branches.
        /// </summary>
        [SerializeField] [WeakReference] AssetReferenceBusinessData _businessDataAssetreference = default;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // Polls every frame until the current screen is BusinessUpgrade, so the action can
            // start before the player opens that screen.
            while(ScreenManager.instance.currentScreenID != ScreenID.BusinessUpgrade)
            {
                yield return null;
            }

            Button button = null;

            bool complete = false;
            BusinessUpgradePanelItem businessPanelItem = null;

            UnityEngine.Events.UnityAction StopGlow = delegate ()
            {
                plotPoint.ignoreTaps = false;
                complete = true;
            };

            // With a dim screen active, the lookup goes through
            // DimScreen.GetOriginalBusinessPanelItem, so the listener is attached to the item that
            // object returns.
            if(PlotPointDialog.dimScreen == null)
            {
                businessPanelItem = ScreenManager.instance.businessUpgradeScreen.GetBusinessPanelItemFromBusinessData(_businessDataAssetreference.asset);
            }
            else
            {
                DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();

                businessPanelItem = dimScreen.GetOriginalBusinessPanelItem(_businessDataAssetreference.asset);
            }

            if(businessPanelItem != null)
            {
                button = businessPanelItem.renovateButtons.renovateButton;
                plotPoint.ignoreTaps = true;
                button.onClick.AddListener(StopGlow);
            }
            else
            {
                complete = true;
            }

            while(!complete)
            {
                yield return null;
            }

            // button stays null on the not-found path, where no listener was added.
            if(button != null)
            {
                button.onClick.RemoveListener(StopGlow);
            }

            if(PlotPointDialog.dimScreen != null)
            {
                DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                dimScreen.removeDim();
            }

            if(PlotPointDialog.floatingFinger != null)
            {
                Destroy(PlotPointDialog.floatingFinger);
                PlotPointDialog.floatingFinger = null;
            }
        }
    }
}
