/*
 * Highlights one of four map-panel controls for the business named by a serialized asset, and
 * waits for the player to click it. The serialized MapButtons value selects the control. Without a
 * dim overlay each case reads the matching button from that business's MapPanelItem; with one, it
 * asks DimScreen for the matching original prefab. Only the collect bubble case also registers its
 * button with the map screen. Glowing starts the highlight. A click sets Normal, clears ignoreTaps
 * and ends the per-frame wait, then the listener, dim and floating finger are removed.
 */
using SoltaVex.Services.AssetManagement;
using UnityEngine.Serialization;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    using System.Collections;
    using Attributes;
    using UnityEngine;
    using RalleTo;

    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Map Button")]
    public class HighlightMapButton : PlotPointAction
    {
        /// <summary>
        /// The business whose map panel holds the button, used as the lookup key in every case.
        /// </summary>
        [SerializeField][WeakReference] [FormerlySerializedAs("_targetBusinessDataAssetreference")] private AssetReferenceBusinessData _targetBusinessDataAssetReference = null;
        /// <summary>
        /// Selects which of the four panel buttons the switch reads.
        /// </summary>
        [SerializeField] private MapButtons _mapButton;


        public HighlightMapButton()
        {
        }

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject buttonPrefab = null;
            UnityEngine.UI.Button button = null;
            Animator animator = null;
            bool complete = false;

            // animator is assigned after the switch. The lambda captures the variable, so it sees
            // that later value when the click arrives.
            UnityEngine.Events.UnityAction StopGlow = () =>
                                                       { animator.SetTrigger("Normal"); 
                                                         plotPoint.ignoreTaps = false; 
                                                         complete = true; };

            switch (_mapButton)
            {
                // AddCustomerButton maps to the panel's upgradeButton, and under the overlay to
                // the upgrade button prefab.
                case MapButtons.AddCustomerButton:
                {
                    MapPanelItem mapPanel;
                    if (PlotPointDialog.dimScreen == null)
                    {
                        mapPanel = ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetReference.asset);
                        button = mapPanel.upgradeButton;
                    }
                    else
                    {
                        var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = dimScreen.GetOriginalMapPanelUpgradeButtonPrefab(_targetBusinessDataAssetReference.asset);
                        button = buttonPrefab.GetComponent("Button") as UnityEngine.UI.Button;
                    }
                    break;
                }
                case MapButtons.BuyBusinessButton:
                {
                    MapPanelItem mapPanel;
                    if (PlotPointDialog.dimScreen == null)
                    {
                        mapPanel = ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetReference.asset);
                        button = mapPanel.buyButton;
                    }
                    else
                    {
                        var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = dimScreen.GetOriginalMapPanelBuyButtonPrefab(_targetBusinessDataAssetReference.asset);
                        button = buttonPrefab.GetComponent("Button") as UnityEngine.UI.Button;
                    }
                    break;
                }
                // AutomateBusinessButton maps to the panel's autoCollectBuyButton, or to the
                // automate button prefab under the overlay.
                case MapButtons.AutomateBusinessButton:
                {
                    MapPanelItem mapPanel;
                    if (PlotPointDialog.dimScreen == null)
                    {
                        mapPanel = ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetReference.asset);
                        button = mapPanel.autoCollectBuyButton;
                    }
                    else
                    {
                        var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = dimScreen.GetOriginalMapPanelAutomateButtonPrefab(_targetBusinessDataAssetReference.asset);
                        button = buttonPrefab.GetComponent("Button") as UnityEngine.UI.Button;
                    }
                    break;
                }

                case MapButtons.CollectBubble:
                {
                    MapPanelItem mapPanel;
                    if (PlotPointDialog.dimScreen == null)
                    {
                        mapPanel = ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetReference.asset);
                        button = mapPanel.collectButton.GetComponent<UnityEngine.UI.Button>();
                    }
                    else
                    {
                        var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        buttonPrefab = dimScreen.GetOriginalMapPanelCollectBubble(_targetBusinessDataAssetReference.asset);
                        button = buttonPrefab.GetComponent("Button") as UnityEngine.UI.Button;
                    }

                    // The button is registered with the map screen in both branches, whether it is
                    // the live button or the overlay prefab's button, but only in this case.
                    ScreenManager.instance.mapScreen.AddPlotPointButton(button.gameObject);
                    break;
                }
            }

            animator = button.GetComponent("Animator") as Animator;
            animator.SetTrigger("Glowing");

            // Taps stay ignored from here until StopGlow runs on the click.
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

            // floatingFinger is static on PlotPointDialog and shared between actions, so it is set
            // to null after Destroy.
            if (PlotPointDialog.floatingFinger != null)
            {
                UnityEngine.Object.Destroy(PlotPointDialog.floatingFinger);
                PlotPointDialog.floatingFinger = null;
            }
        }
    }
}
