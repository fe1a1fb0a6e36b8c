/*
 * Waits until the store screen is current, then attaches the shared floating finger to one store
 * card chosen by card type. Trunks are picked by a crate asset, and the other types by an index.
 * Without a dim screen, the card comes from the store screen and the coroutine also waits for the
 * screen to scroll to it. With a dim screen, the DimScreen component supplies the card from the
 * type, crate and index, without any scrolling.
 */
using System.Collections;
using SoltaVex.Services.AssetManagement;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Store Card")]
    public class ShowFingerOnStoreCard : FloatingFingerPlotPointAction
    {
        /// <summary>
        /// Trunks use the crate reference, while Liquor, HashCoins and TimeSkip use _index instead.
        /// </summary>
        [Header("StoreCardType"), SerializeField]
        private StoreCardType _storeCardType = StoreCardType.Trunks;

        [SerializeField, WeakReference]
        private AssetReferenceCrateData _crateDataAssetReference = null;

        /// <summary>
        /// Passed to the Liquor, HashCoins and TimeSkip lookups, and to the dim screen lookup for
        /// every type.
        /// </summary>
        [Header("Index"), SerializeField]
        private int _index = 0;

        //Private attributes
        private Transform _parentContainer = null;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            while(ScreenManager.instance.currentScreenID != ScreenID.Store)
            {
                yield return null;
            }

            if(PlotPointDialog.dimScreen == null)
            {
                switch (_storeCardType)
                {
                    case StoreCardType.Trunks:
                        // An unset crate leaves _parentContainer as it was, which may be null or a
                        // value from an earlier run.
                        if (_crateDataAssetReference.asset != null)
                        {
                            _parentContainer = ScreenManager.instance.storeScreen.GetTrunkCard(_crateDataAssetReference.asset).transform;
                            // Yielding ScrollToFrame's result holds this coroutine until Unity has
                            // run it, so the finger is placed after the scroll.
                            yield return ScreenManager.instance.storeScreen.ScrollToFrame(_parentContainer.gameObject);
                        }
                        break;
                    case StoreCardType.Liquor:
                        _parentContainer = ScreenManager.instance.storeScreen.GetLiquorCard(_index).transform;
                        yield return ScreenManager.instance.storeScreen.ScrollToFrame(_parentContainer.gameObject);
                        break;
                    case StoreCardType.HashCoins:
                        _parentContainer = ScreenManager.instance.storeScreen.GetHashCoinsCard(_index).transform;
                        yield return ScreenManager.instance.storeScreen.ScrollToFrame(_parentContainer.gameObject);
                        break;
                    case StoreCardType.TimeSkip:
                        _parentContainer = ScreenManager.instance.storeScreen.GetTimeSkipCard(_index).transform;
                        yield return ScreenManager.instance.storeScreen.ScrollToFrame(_parentContainer.gameObject);
                        break;
                }
            }
            else
            {
                var dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                _parentContainer = dimScreen.GetOriginalStoreCard(_storeCardType, _crateDataAssetReference.asset, _index).transform;
            }


            // Skips setup when no card was found or its Transform has been destroyed.
            if (_parentContainer)
            {
                //Find or Create the floating finger
                FloatingFinger floatingFingerScript = FloatingFinger.GetOrCreateFloatingFinger();

                //Setup the floating finger
                floatingFingerScript.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }
        }
    }//end of ShowFingerOnStoreCard
}//end of namespace
