/*
 * Attaches the shared floating finger to one button on a configured business's map panel, within
 * one frame. The button is the upgrade, buy or automate button. Without a dim screen, the panel is
 * fetched from the map screen's business list and the button is read from it. With a dim screen,
 * the DimScreen component returns a matching object for each button kind.
 */
using System.Collections;
using UnityEngine;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Map Button")]
    public class ShowFingerOnMapButton : FloatingFingerPlotPointAction
    {
        /// <summary>
        /// Picks the case below. AddCustomerButton maps to the panel's upgradeButton,
        /// BuyBusinessButton to buyButton, and AutomateBusinessButton to autoCollectBuyButton.
        /// </summary>
        [Header("Button"), SerializeField]
        MapButtons _mapButton;

        /// <summary>
        /// The business whose map panel holds the target button. Its asset is passed to every
        /// lookup in both branches.
        /// </summary>
        [SerializeField, WeakReference]
        AssetReferenceBusinessData _targetBusinessDataAssetreference = null;

        /// <summary>
        /// Survives between runs, so a _mapButton value that matches no case leaves the earlier
        /// value, or null on a first run.
        /// </summary>
        private Transform _parentContainer = null;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject mapPanelItemButton = null;
            Button button = null;

            switch (_mapButton)
            {
                case MapButtons.AddCustomerButton:
                    // Each case makes the same split. With no dim screen, the button is read from
                    // the live map panel; otherwise the DimScreen method named for that button
                    // kind is used.
                    if (PlotPointDialog.dimScreen == null)
                    {
                        var mapPanelItem = ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetreference.asset);
                        button = mapPanelItem.upgradeButton;
                        _parentContainer = button.transform;
                    }
                    else
                    {
                        var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        mapPanelItemButton = dimScreen.GetOriginalMapPanelUpgradeButtonPrefab(_targetBusinessDataAssetreference.asset);
                        // The dim branch parents to the returned object's own Transform, and the
                        // Button local is filled only in the live branches.
                        _parentContainer = mapPanelItemButton.transform;
                    }
                    break;
                case MapButtons.BuyBusinessButton:
                    if(PlotPointDialog.dimScreen == null)
                    {
                        var mapPanelItem = ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetreference.asset);
                        button = mapPanelItem.buyButton;
                        _parentContainer = button.transform;
                    }
                    else
                    {
                        var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        mapPanelItemButton = dimScreen.GetOriginalMapPanelBuyButtonPrefab(_targetBusinessDataAssetreference.asset);
                        _parentContainer = mapPanelItemButton.transform;
                    }
                    break;
                case MapButtons.AutomateBusinessButton:
                    if(PlotPointDialog.dimScreen == null)
                    {
                        var mapPanelItem = ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetreference.asset);
                        button = mapPanelItem.autoCollectBuyButton;
                        _parentContainer = button.transform;
                    }
                    else
                    {
                        var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                        mapPanelItemButton = dimScreen.GetOriginalMapPanelAutomateButtonPrefab(_targetBusinessDataAssetreference.asset);
                        _parentContainer = mapPanelItemButton.transform;
                    }
                    break;
            }

            // Unity's bool test fails for null or destroyed Transforms, so nothing is set up in
            // those cases.
            if (_parentContainer)
            {
                //Find or Create the floating finger
                FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();

                //Setup the floating finger
                floatingFingerScript.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }

            yield break;
        }
    }//end of ShowFingerOnMapButton
}//end of namespace
