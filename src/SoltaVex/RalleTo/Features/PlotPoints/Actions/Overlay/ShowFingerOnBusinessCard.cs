/*
 * Attaches the shared floating finger to the upgrade panel item of one configured business. The
 * item comes from the business upgrade screen when no dim screen exists, and from the DimScreen
 * component otherwise. The panel's stats buttons are hidden right away, but the finger is set up
 * only once the current screen is the business upgrade screen.
 */
using System.Collections;
using UnityEngine;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Business Card")]
    public class ShowFingerOnBusinessCard : FloatingFingerPlotPointAction
    {

        //Exposed attributes
        [SerializeField, WeakReference]
        private AssetReferenceBusinessData _businessDataAssetreference = null;

        //Private attributes
        private Transform _parentContainer = null;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            BusinessUpgradePanelItem businessPanel;
            if(PlotPointDialog.dimScreen == null)
            {
                businessPanel = ScreenManager.instance.businessUpgradeScreen.GetBusinessPanelItemFromBusinessData(_businessDataAssetreference.asset);
            }
            else
            {
                var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                businessPanel = dimScreen.GetOriginalBusinessPanelItem(_businessDataAssetreference.asset);
            }

            _parentContainer = businessPanel.transform;
            // This runs before the wait below, so the stats buttons are hidden even while another
            // screen is still showing.
            businessPanel.HideAllStatsButton();

            // Polls once per frame. If that screen never becomes current, the coroutine never
            // reaches the finger setup.
            while (ScreenManager.instance.currentScreenID != ScreenID.BusinessUpgrade)
            {
                yield return null;
            }

            // Unity's bool test on a Transform is false for null and for a destroyed object, so a
            // panel destroyed during the wait skips the finger.
            if (_parentContainer)
            {
                //Find or Create the floating finger
                FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();

                //Setup the floating finger
                floatingFingerScript.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }
        }//end of Perform()
    }//end of class ShowFingerOnBusinessCard
}//end of namespace
