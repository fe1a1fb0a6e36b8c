/*
 * Coroutine that waits for the store screen, finds one store card, and holds the plot point until
 * the player taps any button on that card. Without a dim screen it looks the card up on the store
 * screen by type and scrolls to it. With a dim screen it asks DimScreen for the original card
 * behind the overlay. While it waits, plot point taps are ignored, and one StopGlow delegate
 * shared by every button clears that flag and ends the wait. Afterwards it removes the listeners,
 * lifts the dim and destroys the floating finger.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Store Card")]
    public class HighlightStoreCard : PlotPointAction
    {
        /// <summary>
        /// Chooses which lookup the switch runs; for types outside the four cases no lookup runs at
        /// all.
        /// </summary>
        [Header("StoreCardType")]
        [SerializeField]
        private StoreCardType _storeCardType;

        /// <summary>
        /// Read only for Trunks and by the dim-screen lookup; the other card types are found by
        /// _index.
        /// </summary>
        [SerializeField]
        [WeakReference]
        private AssetReferenceCrateData _crateDataAssetReference;

        /// <summary>
        /// Position of the wanted card among the Liquor, HashCoins or TimeSkip cards; it is also
        /// passed to the dim-screen lookup.
        /// </summary>
        [Header("Index")]
        [SerializeField]
        private int _index;

        /// <summary>
        /// Card whose buttons end the wait; when it is null no highlight wait happens and the
        /// action goes straight to cleanup.
        /// </summary>
        GameObject _card = null;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // Polls once per frame, so the action stays pending until the store is the current
            // screen.
            while (ScreenManager.instance.currentScreenID != ScreenID.Store)
            {
                yield return null;
            }

            Button[] buttons = null;
            bool complete = false;
            // One delegate instance is registered on every button so any of them ends the wait,
            // and the same instance is needed later for RemoveListener.
            UnityAction StopGlow = delegate
            {
                plotPoint.ignoreTaps = false;
                complete = true;
            };

            // No dim screen means there is no overlay copy, so the real card is found on the store
            // screen and scrolled into view.
            if (PlotPointDialog.dimScreen == null)
            {
                switch (_storeCardType)
                {
                    case StoreCardType.Trunks:
                        // A missing crate asset means no trunk card is looked up and no scroll
                        // happens.
                        if (_crateDataAssetReference.asset != null)
                        {
                            _card = ScreenManager.instance.storeScreen.GetTrunkCard(_crateDataAssetReference.asset).gameObject;

                            // Yielding ScrollToFrame's result lets the scroll run before the
                            // card's buttons are wired.
                            yield return ScreenManager.instance.storeScreen.ScrollToFrame(_card);
                        }

                        break;
                    case StoreCardType.Liquor:
                    {
                        _card = ScreenManager.instance.storeScreen.GetLiquorCard(_index).gameObject;

                        yield return ScreenManager.instance.storeScreen.ScrollToFrame(_card);
                    }
                        break;
                    case StoreCardType.HashCoins:
                    {
                        _card = ScreenManager.instance.storeScreen.GetHashCoinsCard(_index).gameObject;

                        yield return ScreenManager.instance.storeScreen.ScrollToFrame(_card);
                    }
                        break;
                    case StoreCardType.TimeSkip:
                    {
                        _card = ScreenManager.instance.storeScreen.GetTimeSkipCard(_index).gameObject;

                        yield return ScreenManager.instance.storeScreen.ScrollToFrame(_card);
                    }
                        break;
                    default:
                        break;
                }
            }
            else
            {
                DimScreen dimScreen;
                dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                // With a dim screen showing, DimScreen gets all three settings and picks the
                // matching original card itself.
                _card = dimScreen.GetOriginalStoreCard(_storeCardType, _crateDataAssetReference.asset, _index);
            }

            if(_card != null)
            {
                buttons = _card.GetComponentsInChildren<Button>();

                // Set before the listeners are added, so taps on the plot point are ignored until
                // a card button is pressed.
                plotPoint.ignoreTaps = true;
                foreach (Button b in buttons)
                {
                    if (b != null)
                    {
                        b.onClick.AddListener(StopGlow);
                    }
                }
            }

            // buttons stays null when no card was found, so that case skips the wait entirely.
            while (buttons != null && !complete)
            {
                yield return null;
            }

            if (buttons != null)
            {
                // The listeners are removed with the same delegate, so later presses on the card
                // no longer touch this finished run's state.
                foreach (Button b in buttons)
                {
                    if (b != null)
                    {
                        b.onClick.RemoveListener(StopGlow);
                    }
                }
            }

            // Cleanup runs after the tap, or at once when no card was found. The floating finger reference is nulled so later
            // steps do not see a destroyed object.
            if (PlotPointDialog.dimScreen != null)
            {
                DimScreen dimScreen;
                dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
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
