/*
 * Lists the player's businesses in an active and a locked list, shows a purchased-of-total count,
 * and routes upgrade presses to a confirmation dialog whose confirm upgrades the business and
 * hands it to ScreenManager. Initialize subscribes to the UserData season and content events, and
 * both rebuild the lists through SetupHud; OnDestroy removes those subscriptions. ScrollToFrame
 * and ScrollToCenter animate the scroll view so that a given panel ends up centered.
 * ShowBusinessUpgrade uses that scroll to reveal a panel in the locked list before it opens the
 * off-season dialog. Only one scroll animation runs at a time, tracked in _scrollingCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SoltaVex;
using SoltaVex.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using C = System.Math;
using Debug = SoltaVex.Core.Debug;

public class BusinessUpgradeScreen : ScreenBase
{
    [SerializeField] BusinessUpgradeList _activeBusinessList;
    [SerializeField] BusinessUpgradeList _lockedBusinessList;
    [SerializeField] GameObject _lockedBusinessPanel;
    [SerializeField] ScrollRect _screenScroller;
    [SerializeField] AnimationCurve _scrollCurve;
    [SerializeField] TextMeshProUGUI _businessCountText;
    [SerializeField] Button _closeButton;
    [SerializeField] Animator _businessSparkles;
    bool _businessSparkleActive;

    /// <summary>
    /// The running scroll animation; ScrollToFrame stops it before starting a new one, so two
    /// coroutines never write normalizedPosition at once.
    /// </summary>
    Coroutine _scrollingCoroutine;

    public Button closeButton
    {
        get { return _closeButton; }
    }

    void OnDestroy()
    {
        // UserData.current is checked before removing the two handlers that Initialize added, so
        // later season or content changes no longer rebuild this destroyed screen.
        if ( UserData.current != null ) {
            UserData.current.onContentChanged -= HandleContentChanged;
            UserData.current.onAscensionStarted -= HandleNewSeason;
        }
    }

    public override void Initialize()
    {
        // Both events lead to SetupHud, so the lists are rebuilt whenever a new season starts or
        // the content mode changes, not only here.
        UserData.current.onAscensionStarted += HandleNewSeason;
        UserData.current.onContentChanged += HandleContentChanged;
        
        SetupHud();
    }

    public override void OnScreenEnter()
    {
        base.OnScreenEnter();

        // The HUD follows ScreenManager's hideHudOnMap flag: true hides both the top and bottom
        // bars on this screen, false shows both.
        if ( ScreenManager.instance.hideHudOnMap ) {
            HudManager.instance.ShowTopHud ( false );
            HudManager.instance.ShowBottomHud ( false );
        } else {
            HudManager.instance.ShowTopHud ( true );
            HudManager.instance.ShowBottomHud ( true );
        }

        UpdateHud();

        _activeBusinessList.OnScreenEnter();
        _lockedBusinessList.OnScreenEnter();

        // The view moves to the bottom and then to the top, so every entry starts scrolled to the
        // top, whatever position was left from the last visit.
        if ( _screenScroller != null ) {
            _screenScroller.verticalNormalizedPosition = 0;
            _screenScroller.verticalNormalizedPosition = 1;
        }

        StartCoroutine( FixScrollViewOnUnity5_6( _screenScroller ) );
    }

    public void UpdateHud()
    {
        // Counts purchased businesses against all of them, e.g. 3 bought out of 10 shows "3/10";
        // an empty collection shows "0/0".
        _businessCountText.text = string.Format( "{0}/{1}", UserData.current.businesses.Where( ( business ) => business.purchased ).Count(), UserData.current.businesses.Count() );
    }

    /// <summary>
    /// Given to both lists by SetupHud; it plays the open-menu sound and opens
    /// UpgradeBusinessDialog, whose confirm comes back to HandleUpgradePurchased.
    /// </summary>
    void HandleUpgradePressed( Business business )
    {
        SoltaVex.Singleton<AudioController>.instance.PlayOneShot ( DataManager.instance.audioConfigurationData.openMenu.asset );
        ScreenManager.instance.ShowDialogAsync<UpgradeBusinessDialog>( "UpgradeBusinessDialog", instantClose: true, showImmediate: false, ( dialog ) => dialog.Setup( business, HandleUpgradePurchased ) );
    }

    /// <summary>
    /// Upgrade runs first, so ScreenManager.StartBusinessUpgrade receives the business after its
    /// upgrade has been applied; this is public so other dialogs can use the same callback.
    /// </summary>
    public void HandleUpgradePurchased( Business business )
    {
        business.Upgrade(silently: false);
        ScreenManager.instance.StartBusinessUpgrade( business );
    }

    public void onCloseButtonPressed()
    {
        ScreenManager.instance.ShowScreen(ScreenID.Map);
        SoltaVex.Singleton<AudioController>.instance.PlayOneShot ( DataManager.instance.audioConfigurationData.closeMenu.asset );
    }

    /// <summary>
    /// Searches only the active list; businesses that appear only in the locked list are not found
    /// here.
    /// </summary>
    public BusinessUpgradePanelItem GetBusinessPanelItemFromBusinessData( BusinessData businessData )
    {
        return _activeBusinessList.GetBusinessPanelItemFromBusinessData( businessData );
    }

    public Coroutine ScrollToFrame( GameObject gameObject )
    {
        // A scroll already in progress is cancelled, so the latest request always wins.
        if ( _scrollingCoroutine != null ) {
            StopCoroutine( _scrollingCoroutine );
            _scrollingCoroutine = null;
        }
        
        // The panel's world-space rect center is converted into the content's local space, which
        // is the position that ScrollToCenter maps to a normalized scroll value.
        var point = _screenScroller.content.InverseTransformPoint( ( gameObject.transform as RectTransform ).GetWorldRect().center );

        _scrollingCoroutine = StartCoroutine( ScrollToCenter( ( Vector2 ) point ) );
        return _scrollingCoroutine;
    }

    /// <summary>
    /// Turns a content-local point into a normalized target. The point is shifted by the viewport
    /// center, then divided by the far corner of the scrollable range, which is the content size
    /// minus the viewport size. For example, with content 2000 high, a viewport 500 high and
    /// content starting at 0, a target y of 750 gives 750 / 1500 = 0.5. Clamp01 keeps points near
    /// the edges inside the valid range.
    /// </summary>
    IEnumerator ScrollToCenter( Vector2 contentPosition )
    {
        Vector2 target = contentPosition + _screenScroller.viewport.rect.center;
        Rect contentRect = _screenScroller.content.rect;
        var scrollRangeRect = new Rect( contentRect.position,
                                        new Vector2( contentRect.width - _screenScroller.viewport.rect.width,
                                                     contentRect.height - _screenScroller.viewport.rect.height ) );
        Vector2 currentNormalized = _screenScroller.normalizedPosition;

        var targetNormalized = new Vector2( Mathf.Clamp01( target.x / scrollRangeRect.max.x ), Mathf.Clamp01( target.y / scrollRangeRect.max.y ) );

        Vector2 dV = targetNormalized - currentNormalized;
        // The duration scales with normalized distance: t advances by deltaTime / distance, so a
        // move of 0.5 takes about half a second. At zero distance the step is infinite or NaN, and
        // the loop ends after one frame either way.
        float distanceModifier = dV.magnitude;

        float t = 0;
        while ( t < 1 ) {
            t += Time.deltaTime / distanceModifier;
            float curveT = Mathf.Clamp01( t );

            // LerpUnclamped lets a _scrollCurve value outside 0 to 1 overshoot the target, while
            // curveT itself is clamped so the last frame evaluates the curve at exactly 1.
            _screenScroller.normalizedPosition = Vector2.LerpUnclamped( currentNormalized, targetNormalized, _scrollCurve.Evaluate( curveT ) );
            yield return new WaitForEndOfFrame();
        }
    }

    
    /// <summary>
    /// Waits for the end of the frame, then looks for the business's panel in the locked list; if
    /// no panel is found, the coroutine ends without scrolling or showing anything.
    /// </summary>
    public IEnumerator ShowBusinessUpgrade( Business business )
    {
        yield return new WaitForEndOfFrame();

        var businessUpgradePanelItem = _lockedBusinessList.GetBusinessPanelItemFromBusinessData( business.businessData );
        if ( null != businessUpgradePanelItem ) {
            // The scroll is started but not awaited; the wait below is on SequenceService instead.
            ScrollToFrame( businessUpgradePanelItem.gameObject );

            // The dialog opens only after SequenceService clears delaySequence; until then the
            // coroutine yields once per frame.
            while ( SequenceService.instance.delaySequence ) {
                yield return null;
            }

            ScreenManager.instance.ShowDialogAsync<OffSeasonUpgradeDialog>( "OffSeasonUpgradeDialog", instantClose: true, showImmediate: false,
                                                                            dialog => dialog.Setup( business, businessUpgradePanelItem ) );

            // The extra second keeps a caller that yields on this coroutine waiting after the
            // dialog has opened.
            yield return new WaitForSeconds( 1f );
        }
    }

    void SparkleDone()
    {
        _businessSparkleActive = false;
    }
    
    
    /// <summary>
    /// Refreshes the count, then clears both lists before setting them up again, so a rebuild does
    /// not add items on top of the earlier ones.
    /// </summary>
    void SetupHud()
    {
        UpdateHud();

        _activeBusinessList.Clear();
        _lockedBusinessList.Clear();

        _activeBusinessList.Setup( HandleUpgradePressed );
        _lockedBusinessList.Setup( HandleUpgradePressed );
    }

    void HandleNewSeason()
    {
        SetupHud();
    }

    void HandleContentChanged( UserData.Content newContent, UserData.Content oldContent )
    {
        // The exception is logged rather than thrown, so a failed rebuild does not escape into the
        // UserData content-change event; the old and new content values are not used.
        try {
            SetupHud();
        } catch (Exception ex) {
            Debug.LogError ( "BusinessUpgradeScreen.HandleContentChanged:\n" + ex );
        }
    }
}
