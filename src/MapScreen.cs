/*
 * Runs the map screen: it builds the business panels and the main character panel from the active
 * season and content mode, keeps the map scroll position under control, and plays the scripted map
 * sequences for building a business, upgrading a business, applying a business bonus and revealing
 * a character. Each sequence is a coroutine that hides the ordinary map HUD, dims everything
 * except duplicated highlight objects, scrolls the target into view, waits on shared flags, and
 * then restores the HUD and raises onMapScreenSequenceComplete. Scrolling and the sequences work
 * together through SequenceService.instance.delaySequence, which ScrollToFrame sets and the
 * scroll-complete callback clears. The flags _dimReady, _businessSparklesActive,
 * _characterSparkleActive and the floating-text coroutine field are each set by one method and
 * polled by another. Breakpoint reward sequences are queued per owning panel and played one at a
 * time per owner by TaskManager tasks.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.RalleTo.Features;
using SoltaVex.Core;

public class MapScreen : ScreenBase
{
    #region Public Variables
    [SerializeField]
    private Transform _tooltipContainer;

    [SerializeField]
    private ScrollRect _mapScroller;
    
    [SerializeField]
    private GoalDisplay _goalDisplay;

    [SerializeField]
    private RectTransform _mapContainer;

    private GameObject _mapBottomAreaPanel;

    private RectTransform _mapBottomAreaTransform;

    [SerializeField]
    private MultiBuyButton _multiplier;

    [SerializeField]
    private MapScreenPanelList _mapBusinessList;

    [SerializeField]
    private MapNotificationsPanel _notificationsPanel;
    
    private MainCharacterPanel _mainCharacterPanel;

    [SerializeField]
    private Color _manualCollectColor;

    [SerializeField]
    private Color _autoCollectColor;
    
    [SerializeField]
    private Color _bossCollectColor;

    [SerializeField]
    private Color _adBonusColor;

    [SerializeField]
    private Transform _upgradeFloatingTextContainer;

    [SerializeField]
    private UpgradeFloatingText _upgradeFloatingText;

    /// <summary>
    /// Evaluated with the scroll progress t from 0 to 1 to give the interpolation fraction in
    /// ScrollToCenter; because the lerp is unclamped, curve values above 1 or below 0 overshoot the
    /// target.
    /// </summary>
    [SerializeField]
    private AnimationCurve _scrollCurve;

    [SerializeField]
    private Animator _businessSparkles;

    [SerializeField]
    private Animator _characterSparkles;

    [SerializeField]
    private RewardTrackerDisplay _rewardTrackerDisplay;

    [SerializeField]
    private RectTransform _mapWrestlingPanelBG;

    [SerializeField]
    private MapScreenTopCap _mapScreenTopCap;

    [SerializeField]
    private MapScreenPanelBGList _mapBusinessBGList;
   
    /// <summary>
    /// Its preferred height is set to the active map configuration's mapCharacterSectionExtension,
    /// and its position is the anchor that ScrollToStartingPositionCoroutine scrolls toward.
    /// </summary>
    [SerializeField]
    private LayoutElement _mapBgExtension;

    /// <summary>
    /// Given the same preferred height as _mapBgExtension so the content and its background grow by
    /// the same amount.
    /// </summary>
    [SerializeField]
    private LayoutElement _mapExtension;

    [SerializeField]
    private LiquorAdController _liquorAdController;

    [SerializeField]
    private EventButtonContainer _eventButtonContainer;

    public GameObject tradingPrefab;

    #endregion

    #region Private Variables

    /// <summary>
    /// Sparkle animator speed to restore after a fast play; PlayBusinessSparkle stores the current
    /// speed here before raising it to 1.4.
    /// </summary>
    private float _initialSparkleSpeed = 1.0f;

    /// <summary>
    /// One-shot switch: when false, the next OnScreenEnter skips _goalDisplay.Setup and turns it
    /// back to true, so only a single entry is affected.
    /// </summary>
    private bool _callGoalReadyOnScreenEnter = true;

    /// <summary>
    /// True while the business sparkle animation plays; PlayBusinessSparkle sets it and the Sparkle
    /// callback BusinessSparkleDone clears it.
    /// </summary>
    private bool _businessSparklesActive;

    private bool _characterSparkleActive;

    /// <summary>
    /// Character being revealed; ShowCharacterReveal stores it and RevealCharacterSequence reads it
    /// throughout.
    /// </summary>
    private CharacterData _characterToReveal;

    /// <summary>
    /// Each coroutine field below holds the running instance so a new request can stop the old one
    /// before starting another.
    /// </summary>
    private Coroutine _businessBuildCoroutine;

    private Coroutine _upgradeFloatingTextCoroutine;

    private Coroutine _revealCharacterCoroutine;

    private Coroutine _scrollingCoroutine;

    /// <summary>
    /// Callback for the scroll in progress; set when ScrollToCenter starts and invoked once when
    /// that scroll ends or is cut short by ScrollToFrame or a touch.
    /// </summary>
    private Action _scrollCompleteCallback;

    private Coroutine _scrollToSecondBusinessCoroutine;

    /// <summary>
    /// Set in Initialize and consumed by the first OnScreenEnter, so the automatic scroll to the
    /// starting position happens once after setup and again only on a new season.
    /// </summary>
    private bool _initialScrollPending;

    private Coroutine _sparkleBusinessesCoroutine;

    /// <summary>
    /// True from the start to the end of the sparkle, upgrade and bonus sequences; exposed through
    /// BusinessSparkleSequenceActive.
    /// </summary>
    private bool _businessSparkleSequenceActive;

    /// <summary>
    /// Cleared by a sequence before it starts DimMapScreen and set by DimMapScreen once the
    /// highlight duplicates exist, so the sequence can wait on it.
    /// </summary>
    private bool _dimReady;

    /// <summary>
    /// Business to hand to the business list on the next OnScreenEnter; cleared right after that
    /// call so it is passed only once.
    /// </summary>
    private Business _upgradedBusiness;

    /// <summary>
    /// Plot point buttons currently shown; kept free of nulls and duplicates by AddPlotPointButton.
    /// </summary>
    private List<GameObject> _activePlotPointButtons = new List<GameObject> ();

    /// <summary>
    /// One queue of breakpoint sequences per owning map panel; the sequence at the head of a queue
    /// stays there while it plays and is removed only after it finishes.
    /// </summary>
    private Dictionary<MapPanelItem, Queue<BreakpointSequenceData>> _queuedBreakpointSequences = 
        new Dictionary<MapPanelItem, Queue<BreakpointSequenceData>> ();

    /// <summary>
    /// Sequences that have begun playing; StartBreakpointSequence adds to it and
    /// RemoveBreakpointSequenceData takes entries out.
    /// </summary>
    private List<BreakpointSequenceData> _currentBreakpointSequences = 
        new List<BreakpointSequenceData> ();

    /// <summary>
    /// TaskManager tasks that drive the per-owner queues; each task removes itself from this list
    /// when it finishes.
    /// </summary>
    private List<TaskManager.TaskState> _currentBreakpointTasks = new List<TaskManager.TaskState> ();

    /// <summary>
    /// Cleared by SetAndPlayCoryAnimation and set again by CoryAnimationDone, screen entry or a
    /// content change; SetAndPlayCoryAnimation waits on it.
    /// </summary>
    private bool _coryAnimationReady = true;

    /// <summary>
    /// Looping ambience started on screen entry and stopped on exit; null whenever the screen is
    /// not showing.
    /// </summary>
    private SoundKit.SKSound _ambientSound;

    /// <summary>
    /// Parent Cory had when the map was initialized; Cory is returned here after moving to a
    /// business or on a content change.
    /// </summary>
    private Transform _initialCoryManagerParentContainer;

    /// <summary>
    /// Image on _mapWrestlingPanelBG whose sprite is swapped to match the active content's bottom
    /// map art.
    /// </summary>
    private Image _bottomPanelImg;

    /// <summary>
    /// Set while the off-season upgrade dialog is open; RevealCharacterSequence waits until
    /// OnOffSeasonDialogDone clears it.
    /// </summary>
    public bool inOffSeasonDialog = false;
    #endregion

    #region Delegates/Events

    /// <summary>
    /// Raised for every change of the scroll rect's value, whether from the user or from the
    /// scripted scrolls.
    /// </summary>
    public event Action onScrollMap;
    /// <summary>
    /// Raised at the start and end of each scripted map sequence; a sequence stopped part way does
    /// not reach its completion event.
    /// </summary>
    public event Action onMapScreenSequenceStarted;
    public event Action onMapScreenSequenceComplete;

    #endregion

    #region Properties

    public GoalDisplay goalDisplay
    {
        get
        {
            return _goalDisplay;
        }
    }

    public MultiBuyButton multiplierButton
    {
        get
        {
            return _multiplier;
        }
    }

    public MapNotificationsPanel notificationsPanel
    {
        get
        {
            return _notificationsPanel;
        }
    }

    public MapScreenPanelList mapBusinessList
    {
        get
        {
            return _mapBusinessList;
        }
    }

    public RewardTrackerDisplay rewardTrackerDisplay
    {
        get
        {
            return _rewardTrackerDisplay;
        }
    }

    public bool characterSparkleActive
    {
        get 
        {
            return _characterSparkleActive;
        }
    }

    public LiquorAdController liquorAdController
    {
        get
        {
            return _liquorAdController;
        }
    }


    /// <summary>
    /// Set to false to skip the goal display setup on the next screen entry only.
    /// </summary>
    public bool callGoalReadyOnScreenEnter
    {
        set
        {
            _callGoalReadyOnScreenEnter = value;
        }
    }

    public Business upgradedBusiness
    {
        get 
        {
            return _upgradedBusiness;
        } 
        set 
        {
            _upgradedBusiness = value;
        }
    }

    public EventButtonContainer eventButtonContainer
    {
        get 
        {
            return _eventButtonContainer;
        } 
    }

    /// <summary>
    /// False while a Cory business animation started by SetAndPlayCoryAnimation has not yet
    /// reported back through CoryAnimationDone.
    /// </summary>
    public bool coryAnimationReady
    {
        get { return _coryAnimationReady; }
    }

    #endregion

    /// <summary>
    /// Prepares the screen once; the main character panel must exist before the events that can
    /// rebuild it are subscribed and before Cory and trades are refreshed against it.
    /// </summary>
    public override void Initialize()
    {
        // Every scroll change, scripted or from the user, is forwarded to onScrollMap through
        // HandleScroll.
        _mapScroller.onValueChanged.AddListener(HandleScroll);

        // The image is looked up only once; later content changes reuse it to swap the bottom
        // sprite.
        if (null != _mapWrestlingPanelBG && null == _bottomPanelImg)
        {
            _bottomPanelImg = _mapWrestlingPanelBG.GetComponent<Image>();
        }

        // Both panels are built for the current content mode; OnContentChangedHandler rebuilds
        // them when the mode changes.
        UpdateMainCharacterPanel(UserData.current.contentMode);
        UpdateBottomAreaPanel(UserData.current.contentMode);

        TradeService.instance.UpdateTradeTimers();
        UserData.current.onAscensionStarted += HandleNewSeason;
        UserData.current.onContentChanged += OnContentChangedHandler;
        _mainCharacterPanel.Setup(this);
        _upgradeFloatingText.Setup();
        // Makes the next OnScreenEnter scroll to the starting position once the layout is in
        // place.
        _initialScrollPending = true;
        SetupBusinessDisplay();

        // Cory's current parent is remembered so later sequences and content changes can send Cory
        // back to it.
        if (null != CoryManager.instance)
        {
            _initialCoryManagerParentContainer = CoryManager.instance.transform.parent;
            CoryManager.instance.Initialize(_initialCoryManagerParentContainer);
        }
        else
        {
            SoltaVex.Core.Debug.LogError("Map does not have Cory. The Cory singleton is null.");
        }

        // Needs the main character panel created above; both refresh calls do nothing if it is
        // missing.
        RefreshMainPanelCory();
        RefreshCharacterTrades();

        // liquor stopped showing on map after starting an ETE; added the liquor to head off any more user issues
        _liquorAdController.Initialize();
    }

    /// <summary>
    /// Replaces the main character panel with a fresh copy of the prefab from the map configuration
    /// for the given content mode, so the event map and the permanent map can use different panels.
    /// </summary>
    private void UpdateMainCharacterPanel(UserData.Content contentMode)
    {
        //data setup
        var configurationData = GetActiveMapConfigData(contentMode);

        //clear out the old panel
        if (null != _mainCharacterPanel)
        {
            // The old panel is detached before Destroy because Unity destroys objects only at the
            // end of the frame; detaching removes it from the layout at once so it never shows
            // beside the new panel.
            _mainCharacterPanel.CleanupCharacters();
            _mainCharacterPanel.transform.SetParent(null);
            GameObject.Destroy(_mainCharacterPanel.gameObject);
            _mainCharacterPanel = null;
        }

        //create the actual child
        var go = GameObject.Instantiate<GameObject>(configurationData.mainCharacterPanel);
        _mainCharacterPanel = go.GetComponent<MainCharacterPanel>();

        //parent it properly to our hierarchy
        if (null != _mainCharacterPanel)
        {
            // Placed under the same parent as the business list, with worldPositionStays false so
            // it keeps its prefab layout values.
            _mainCharacterPanel.transform.SetParent(_mapBusinessList.transform.parent, false);
            // Sibling index one past the business list puts the panel directly after the list in
            // the layout order.
            _mainCharacterPanel.transform.SetSiblingIndex(_mapBusinessList.transform.GetSiblingIndex() + 1);
            
            _mainCharacterPanel.Setup(this);
        }
    }

    /// <summary>
    /// Sizes the bottom extension of the map for the content mode; the same height feeds the
    /// starting scroll target in ScrollToStartingPositionCoroutine.
    /// </summary>
    private void UpdateBottomAreaPanel(UserData.Content contentMode)
    {
        var configurationData = GetActiveMapConfigData(contentMode);
        var finalExtension = configurationData.mapCharacterSectionExtension;
        _mapBgExtension.preferredHeight = finalExtension;
        _mapExtension.preferredHeight = finalExtension;
    }

    /// <summary>
    /// Rebuilds the map for a content mode change. The steps run in order and any exception is
    /// logged, so a failing step skips the rest of the handler without the error reaching the
    /// caller.
    /// </summary>
    private void OnContentChangedHandler(UserData.Content newContent, UserData.Content oldContent)
    {
        try
        {
            _mainCharacterPanel.CleanupCharacters();

            // bottom image
            if (null != _bottomPanelImg)
            {
                Sprite bottomMapSprite = null;
                var configurationData = GetActiveMapConfigData(newContent);
                bottomMapSprite = configurationData.bottomMapSprite;
                if(null != bottomMapSprite)
                {
                    _bottomPanelImg.sprite = bottomMapSprite;
                }
            }

            UpdateMainCharacterPanel(newContent);
            UpdateBottomAreaPanel(newContent);   

            if ((null != _initialCoryManagerParentContainer) && (null != CoryManager.instance))
            {
                CoryManager.instance.Reparent(_initialCoryManagerParentContainer);
            }

            // Characters are set up only after the new panel exists and Cory has been returned to
            // the remembered container.
            _mainCharacterPanel.SetupCharacters();
            _coryAnimationReady = true; 

            if (null != CoryManager.instance)
            {
                CoryManager.instance.StartAutomationAnimation();
            }

            // Cached level-up prices depend on the content that was active and are dropped here.
            MultiBuyService.instance.ClearCachedLevelUpPrices();

            // Currency offsets are cleared for the content being left, not the new one, for cash,
            // liquor and hash coins.
            UserData.current.ClearCurrencyOffset(UserData.Currency.Cash, oldContent);
            UserData.current.ClearCurrencyOffset(UserData.Currency.Liquor, oldContent);
            UserData.current.ClearCurrencyOffset(UserData.Currency.HashCoins, oldContent);

            // Rebuilds the business display, refreshes trades and scrolls back to the starting
            // position, the same as at a new season.
            HandleNewSeason();
            this.UpdateAllMapPanelsEventTransition();
        }
        catch (Exception exc)
        {
            SoltaVex.Core.Debug.LogException(exc);
        }
    }

    /// <summary>
    /// Prepares the screen on each entry; the sound and pause subscriptions made at the end are
    /// removed in OnScreenExit, so entries and exits must stay paired to avoid double handlers.
    /// </summary>
    public override void OnScreenEnter()
    {
        base.OnScreenEnter();

        if(ScreenManager.instance.hideHudOnMap)
        {
            HudManager.instance.HideTopHud();
            HudManager.instance.HideBottomHud();
        }
        else
        {
            HudManager.instance.ShowTopHud(true);
            HudManager.instance.ShowBottomHud(true);
        }

        _characterSparkles.gameObject.SetActive(false);

        // Breakpoint queues and tasks left from a previous visit are emptied before the panels are
        // refreshed.
        CleanUpBreakpointsOnScreenEnter();

        // The stored upgraded business goes to the list once, then the field is cleared so later
        // entries do not repeat it.
        _mapBusinessList.OnScreenEnter(_upgradedBusiness);
        _upgradedBusiness = null;

        // Update notifications
        BadgeNotificationService.instance.CheckNotifications();

        // A false flag skips goal setup for this entry only and is then reset to true.
        if(_callGoalReadyOnScreenEnter)
        {
            _goalDisplay.Setup();
        }
        else
        {
            _callGoalReadyOnScreenEnter = true;
        }

        // Characters are set up on every entry because OnScreenExit cleans them up.
        _mainCharacterPanel.SetupCharacters();

        // The flag is cleared before scrolling so only the first entry after Initialize scrolls
        // automatically.
        if (_initialScrollPending)
        {
            _initialScrollPending = false;
            ScrollToStartingPosition();
        }

        // Ambience starts at a random point of the clip so each entry sounds different; with a 40
        // second clip and Random.value of 0.25, playback starts at 10 seconds.
        float clipTime = DataManager.instance.audioConfigurationData.mapScreenAmbience.asset.length * UnityEngine.Random.value;
        _ambientSound = AudioController.instance.PlaySound(DataManager.instance.audioConfigurationData.mapScreenAmbience.asset, 1.0f);
        _ambientSound.setLoop(true);
        _ambientSound.setTime(clipTime);

        if(null != CoryManager.instance)
        {
            CoryManager.instance.PlayAnimation(CoryManager.Animation.Idle);
        }
        _coryAnimationReady = true;

        if(null != CoryManager.instance)
        {
            CoryManager.instance.StartAutomationAnimation();
        }

        // Keeps the ambience volume in line with the sound setting and the global audio pause
        // while the screen is shown.
        UserData.current.onSfxChanged += HandleSfxChanged;
        AudioController.instance.onPauseChanged += HandlePauseChanged;
    }

    public void RefreshCharacterTrades()
    {
        if (null != _mainCharacterPanel)
        {
            _mainCharacterPanel.RefreshCharacterTrades();
        }
    }

    public void RefreshMainPanelCory(bool useFade = false)
    {
        if (null != _mainCharacterPanel)
        {
            _mainCharacterPanel.UpdateCory(useFade);
        }
    }

    /// <summary>
    /// Undoes OnScreenEnter: unsubscribes the audio handlers, cleans up characters and the goal
    /// display, stops the ambience and interrupts any breakpoint sequences still queued or playing.
    /// </summary>
    public override void OnScreenExit()
    {
        base.OnScreenExit();

        UserData.current.onSfxChanged -= HandleSfxChanged;
        AudioController.instance.onPauseChanged -= HandlePauseChanged;

        _mainCharacterPanel.CleanupCharacters();

        _goalDisplay.Cleanup();

        if (null != _ambientSound)
        {
            if (_ambientSound.audioSource.isPlaying)
            {
                _ambientSound.stop();
            }

            _ambientSound = null;
        }

        // Cleanup Breakpoints
        if (GetBreakpointSequenceCount() > 0)
        {
            // Stops every breakpoint task and interrupts every queued or playing sequence.
            InterruptBreakpointSequences();
        }

    }

    /// <summary>
    /// Volume is 1 only when sound effects are on and the audio controller is not paused, and 0
    /// otherwise; a sound that is not playing is left alone.
    /// </summary>
    private void HandleSfxChanged(bool isOn)
    {
        if (null != _ambientSound)
        {
            if (_ambientSound.audioSource.isPlaying)
            {
                _ambientSound.audioSource.volume = isOn && !(AudioController.instance.isAudioPaused) ? 1f : 0f;
            }
        }
    }

    /// <summary>
    /// A pause change reuses the sound handler with the current setting, so both conditions are
    /// checked together.
    /// </summary>
    private void HandlePauseChanged(bool isPaused)
    {
        this.HandleSfxChanged(UserData.current.sfxOn);
    }

    /// <summary>
    /// Default scroll-complete callback; releases sequences that wait on delaySequence after
    /// ScrollToFrame.
    /// </summary>
    private void DoneScrolling()
    {
        SequenceService.instance.delaySequence = false;
    }

    /// <summary>
    /// Removes the scroll listener and drops the pending callback so nothing runs on a destroyed
    /// screen.
    /// </summary>
    private void OnDestroy()
    {
        _mapScroller.onValueChanged.RemoveListener(HandleScroll);
        _scrollCompleteCallback = null;

        if (null != _scrollToSecondBusinessCoroutine)
        {
            StopCoroutine (_scrollToSecondBusinessCoroutine);
            _scrollToSecondBusinessCoroutine = null;
        }

        if (null != _characterSparkles)
        {
            _characterSparkles.GetComponent<Sparkle>().CleanUp();
        }
    }

    /// <summary>
    /// Null buttons are ignored and a button already in the list is not added a second time.
    /// </summary>
    public void AddPlotPointButton (GameObject plotPointButton)
    {
        if ((null != plotPointButton) && !_activePlotPointButtons.Contains (plotPointButton))
        {
            _activePlotPointButtons.Add (plotPointButton);
        }
    }

    public void RemovePlotPointButton (GameObject plotPointButton)
    {
        if ((null != plotPointButton) && _activePlotPointButtons.Contains(plotPointButton))
        {
            _activePlotPointButtons.Remove (plotPointButton);
        }
    }

    public bool IsActivePlotPointButton (GameObject plotPointButton)
    {
        return _activePlotPointButtons.Contains (plotPointButton);
    }

    /// <summary>
    /// Gathers the objects that must stay visible over the dim layer and asks the dim screen to
    /// duplicate them, then sets _dimReady. Callers clear _dimReady first and wait on it; an empty
    /// business list still sets the flag, duplicating only main characters if requested.
    /// </summary>
    private IEnumerator DimMapScreen (List<MapPanelItem> highlightBusinesses, bool includeCharacters, bool includeMainCharacters = false)
    {
        var dimScreenScript = DimScreen.GetOrCreateDimScreen();
        List<GameObject> businessObjects = new List<GameObject> ();

        for (int i = 0; i < highlightBusinesses.Count; i++)
        {
            var mapPanelItem = highlightBusinesses[i].GetComponent<MapPanelItem>();

            businessObjects.Add (mapPanelItem.businessContainer.gameObject);

            var businessPanelData = mapPanelItem.businessData as BusinessData;
            var business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, businessPanelData);

            // A built business shows its sign and timer, an unbuilt one its buy button and timer,
            // along with the business container added above.
            if (business.isBuilt)
            {
                businessObjects.Add (mapPanelItem.businessSignContainer.gameObject);
                businessObjects.Add(mapPanelItem.timer.gameObject);
            }
            else
            {
                businessObjects.Add(mapPanelItem.buyButton.gameObject);
                businessObjects.Add (mapPanelItem.timer.gameObject);
            }

            // Character images are highlighted only when requested; the build sequence passes
            // false so only the business stands out.
            if (includeCharacters)
            {
                List<GameObject> characterImages = mapPanelItem.GetCharacterObjects ();

                for (int j = 0; j < characterImages.Count; j++)
                {
                    businessObjects.Add (characterImages[j]);
                }
            }
        }

        // Main panel characters are highlighted when the revealed character belongs to the main
        // character panel.
        if (includeMainCharacters)
        {
            var mainCharacters = _mainCharacterPanel.GetCharacterList();
            for (int i = 0; i < mainCharacters.Count; ++i)
            {
                businessObjects.Add(mainCharacters[i].mapCharacter.mainCharacterImage.gameObject);
            }
        }

        // The flag is set only after the duplicates have been created, so waiting callers see a
        // finished highlight.
        yield return dimScreenScript.createDuplicates (businessObjects);

        _dimReady = true;

    }

    /// <summary>
    /// Rebuilds the business panels for the current season and scrolls back to the starting
    /// position.
    /// </summary>
    private void HandleNewSeason()
    {
        SetupBusinessDisplay();
        RefreshCharacterTrades();

        // make sure businesses are far right
        ScrollToStartingPosition();
    }

    /// <summary>
    /// True when the character appears on any business panel or on the main character panel.
    /// </summary>
    public bool IsMapCharacter(CharacterData characterData)
    {
        MapPanelItem mapPanel = GetMapPanelForCharacter(characterData);

        if(null != mapPanel)
        {
            return true;
        }

        if(null != _mainCharacterPanel && _mainCharacterPanel.ContainsCharacter(characterData))
        {
            return true;
        }

        return false;
    }

    public void BlockCoryHide()
    {
        _mainCharacterPanel.blockCoryHide = true;
    }

    public void UnblockCoryHide()
    {
        _mainCharacterPanel.blockCoryHide = false;
    }

    /// <summary>
    /// Starts the reveal sequence for a character, stopping any reveal already running; the reveal
    /// flag on ScreenManager is cleared at the end of the sequence.
    /// </summary>
    public void ShowCharacterReveal(CharacterData characterData)
    {
        ScreenManager.instance.inCharacterRevealSequence = true;

        _characterToReveal = characterData;

        if(null != _revealCharacterCoroutine)
        {
            StopCoroutine(_revealCharacterCoroutine);
            _revealCharacterCoroutine = null;
        }

        _revealCharacterCoroutine = StartCoroutine(RevealCharacterSequence(characterData));
    }

    /// <summary>
    /// Walks the business panels from index 0 until GetNthBusinessPanel returns null and returns
    /// the first panel holding the character, or null if none does.
    /// </summary>
    public  MapPanelItem GetMapPanelForCharacter(CharacterData characterData)
    {
        GameObject business = _mapBusinessList.GetNthBusinessPanel(0);

        int count = 0;

        while(null != business)
        {
            var mapPanelItem = business.GetComponent<MapPanelItem>();
            if((null != mapPanelItem) && mapPanelItem.ContainsCharacter(characterData))
            {
                return mapPanelItem;
            }

            count++;
            business = _mapBusinessList.GetNthBusinessPanel(count);
        }

        return null;
    }
    
    public MapMainCharacterContainer GetMapMainCharacterContainerForCharacter(CharacterData characterData)
    {
        return _mainCharacterPanel.GetCharacter(characterData);
    }
    

    /// <summary>
    /// With hide true each panel starts its business sparkle and hides its HUD, and trade bubbles
    /// are hidden; with hide false each panel updates after the sparkle and trade bubbles are shown
    /// again.
    /// </summary>
    public void HideAllMapPanelHudElements(bool hide, bool hideTimer = false)
    {
        GameObject business = _mapBusinessList.GetNthBusinessPanel(0);

        int count = 0;

        while(null != business)
        {
            var mapPanelItem = business.GetComponent<MapPanelItem>();
            if(null != mapPanelItem)
            {
                if(hide)
                {                
                    mapPanelItem.StartBusinessSparkle();
                    mapPanelItem.HideHudElements(hideTimer);
                }
                else
                {
                    mapPanelItem.UpdateAfterBusinessSparkle();
                }
            }

            count++;
            business = _mapBusinessList.GetNthBusinessPanel(count);
        }

        _mainCharacterPanel.ShowTradeBubbles(!hide);
    }

    /// <summary>
    /// Same walk over the panels as GetMapPanelForCharacter, stopping at the first missing index.
    /// </summary>
    public void StartBusinessProduction()
    {
        GameObject business = _mapBusinessList.GetNthBusinessPanel(0);

        int count = 0;

        while(null != business)
        {
            var mapPanelItem = business.GetComponent<MapPanelItem>();
            if(null != mapPanelItem)
            {
                mapPanelItem.StartBusinessProduction();
            }

            count++;
            business = _mapBusinessList.GetNthBusinessPanel(count);
        }
    }

    /// <summary>
    /// Tells each panel the event transition happened; called at the end of a content change.
    /// </summary>
    public void UpdateAllMapPanelsEventTransition()
    {
        GameObject business = _mapBusinessList.GetNthBusinessPanel(0);

        int count = 0;

        while(null != business)
        {
            var mapPanelItem = business.GetComponent<MapPanelItem>();
            if(null != mapPanelItem)
            {
                mapPanelItem.UpdateAfterEventTransition();
            }

            count++;
            business = _mapBusinessList.GetNthBusinessPanel(count);
        }
    }

    /// <summary>
    /// Tells each panel a goal was completed, using the same walk over the panels.
    /// </summary>
    public void UpdateAllMapPanelsGoalComplete()
    {
        GameObject business = _mapBusinessList.GetNthBusinessPanel(0);

        int count = 0;

        while(null != business)
        {
            var mapPanelItem = business.GetComponent<MapPanelItem>();
            if(null != mapPanelItem)
            {
                mapPanelItem.UpdateAfterGoalComplete();
            }

            count++;
            business = _mapBusinessList.GetNthBusinessPanel(count);
        }
    }

    public void AllowMapPanelUpgradeAnimations(bool allowUpgradeAnim)
    {
        _mapBusinessList.AllowUpgradeAnimsOnPanels(allowUpgradeAnim);
    }

    /// <summary>
    /// Only one floating text sequence runs at a time; a new request stops the one in progress,
    /// which then never restores the sparkle speed or raises its completion event.
    /// </summary>
    public void ShowUpgradeFloatingText(UpgradePerkType upgradePerkType, MapPanelItem mapPanel, double multiplier, double oldMultiplier, bool playFast = true)
    {
        if (null != _upgradeFloatingTextCoroutine)
        {
            StopCoroutine(_upgradeFloatingTextCoroutine);
        }

        _upgradeFloatingTextCoroutine = StartCoroutine(UpgradeFloatingTextSequence(upgradePerkType, mapPanel, multiplier, oldMultiplier, playFast));
    }

    public void ShowUpgradeFloatingText(List<UpgradePerkType> upgradePerkTypes, MapPanelItem mapPanel, Character character = null, bool playFast = true)
    {
        if (null != _upgradeFloatingTextCoroutine)
        {
            StopCoroutine(_upgradeFloatingTextCoroutine);
        }

        _upgradeFloatingTextCoroutine = StartCoroutine(UpgradeFloatingTextSequence(upgradePerkTypes, mapPanel, character, playFast));
    }

    /// <summary>
    /// Plays one perk bonus on a panel's timer alongside the business sparkle. It clears
    /// _upgradeFloatingTextCoroutine at the end, which is what isFloatingTextActive and the calling
    /// sequences poll.
    /// </summary>
    private IEnumerator UpgradeFloatingTextSequence(UpgradePerkType upgradePerkType, MapPanelItem mapPanel, 
                                                    double multiplier, double oldMultiplier, bool playFast = true)
    {
        InvokeMapScreenSequenceStarted ();
        
        _businessSparkles.transform.position = mapPanel.businessSparkleLoc.position;

        PlayBusinessSparkle(playFast);

        _upgradeFloatingTextContainer.transform.position = mapPanel.upgradeFloatingTextLoc.position;

        // Waits a frame so the new sparkle and text positions are applied before the timer starts
        // its display.
        yield return new WaitForEndOfFrame();

        mapPanel.timer.PlayPermanentBonus(upgradePerkType, multiplier, oldMultiplier, false);

        while(!mapPanel.timer.permanentDisplayDone)
        {
            yield return null;
        }

        _businessSparklesActive = false;

        while (_businessSparklesActive)
        {
            yield return null;
        }

        yield return new WaitForEndOfFrame();

        // Puts the sparkle back to the speed recorded by a fast play.
        if (null != _businessSparkles)
        {
            _businessSparkles.speed = _initialSparkleSpeed;
        }

        _upgradeFloatingTextCoroutine = null;

        InvokeMapScreenSequenceComplete ();

    }

    /// <summary>
    /// Plays each perk type in turn on the panel's timer, waiting for each to finish before the
    /// next. With a character the character's perks are shown; without one the business stored for
    /// the panel is used.
    /// </summary>
    private IEnumerator UpgradeFloatingTextSequence(List<UpgradePerkType> upgradePerkTypes, MapPanelItem mapPanel, 
                                                    Character character = null, bool playFast = true)
    {
        InvokeMapScreenSequenceStarted ();

        _businessSparkles.transform.position = mapPanel.businessSparkleLoc.position;

        PlayBusinessSparkle(playFast);

        for (int i = 0; i < upgradePerkTypes.Count; i++)
        {
            _upgradeFloatingTextContainer.transform.position = mapPanel.upgradeFloatingTextLoc.position;

            yield return new WaitForEndOfFrame();

            if (null != character)
            {
                mapPanel.timer.PlayPermanentBonus(character, upgradePerkTypes[i]);
            }
            else
            {
                mapPanel.timer.PlayPermanentBonus(UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, mapPanel.businessData), upgradePerkTypes[i]);
            }

            while (!mapPanel.timer.permanentDisplayDone)
            {
                yield return null;
            }
        }

        _businessSparklesActive = false;

        while (_businessSparklesActive)
        {
            yield return null;
        }

        yield return new WaitForEndOfFrame();

        if (null != _businessSparkles)
        {
            _businessSparkles.speed = _initialSparkleSpeed;
        }

        _upgradeFloatingTextCoroutine = null;

        InvokeMapScreenSequenceComplete ();

    }


    /// <summary>
    /// Moves the sparkle to the panel if one is given, optionally speeds it up, triggers the
    /// animation and plays the sparkle sound.
    /// </summary>
    public void PlayBusinessSparkle(bool playFast, MapPanelItem mapPanel = null)
    {
        if (null != mapPanel)
        {
            _businessSparkles.transform.position = mapPanel.businessSparkleLoc.position;
        }

        // A fast play records the current speed first, so the floating text sequences can restore
        // it afterwards.
        if (playFast)
        {
            _initialSparkleSpeed = _businessSparkles.speed;
            _businessSparkles.speed = 1.4f;
        }

        if (null != _businessSparkles)
        {
            // The Sparkle component calls BusinessSparkleDone when the animation ends, which
            // clears the active flag.
            _businessSparklesActive = true;
            _businessSparkles.GetComponent<Sparkle>().Setup (BusinessSparkleDone);
            _businessSparkles.SetTrigger ("Sparkle");
        }

        AudioController.instance.PlayOneShot (DataManager.instance.audioConfigurationData.sparkleEffect.asset, 1f);
    }

    public bool BusinessSparkleActive()
    {
        return _businessSparklesActive;
    }

    private void BusinessSparkleDone()
    {
        _businessSparklesActive = false;
    }

    /// <summary>
    /// For a newly revealed character, visits each business the character affects in order: scrolls
    /// to it, waits for the scroll to finish, shows the HUD and plays the character's perk text,
    /// then waits before the next business.
    /// </summary>
    private IEnumerator SparkleBusinessesSequence(CharacterData charData)
    {
        _businessSparkleSequenceActive = true;

        yield return new WaitForEndOfFrame();

        Character character = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, charData);
        List<MapPanelItem> relatedBusinesses = _mapBusinessList.GetMapPanelList (charData);

        // Moving the text and sparkle into the HUD effects container as its last child draws them
        // above the dim layer and the highlight duplicates; both return to this screen at the end.
        _upgradeFloatingTextContainer.transform.SetParent(HudManager.instance.effectsContainer, true);
        _upgradeFloatingTextContainer.transform.SetAsLastSibling();

        _businessSparkles.transform.SetParent(HudManager.instance.effectsContainer, true);
        _businessSparkles.transform.SetAsLastSibling();

        for (int i = 0; i < relatedBusinesses.Count; i++)
        {
            MapPanelItem mapPanel = relatedBusinesses[i];
            // ScrollToFrame sets delaySequence and DoneScrolling clears it, so the loop below
            // waits for this scroll.
            ScrollToFrame (mapPanel.gameObject, DoneScrolling);

            while (SequenceService.instance.delaySequence)
            {
                yield return null;
            }

            mapPanel.HideHudElements (false);

            ShowUpgradeFloatingText (character.GetUpgradePerkTypes (), mapPanel, character, true);

            while (null != _upgradeFloatingTextCoroutine)
            {
                yield return null;
            }
        }

        // One second pause after the last business before the effects are moved back under the
        // screen.
        yield return new WaitForSeconds (1f);

        _upgradeFloatingTextContainer.transform.SetParent(GetComponent<Transform>(), true);
        _businessSparkles.transform.SetParent(GetComponent<Transform>(), true);

        _businessSparkleSequenceActive = false;
    }

    public void OnOffSeasonDialogDone()
    {
        this.inOffSeasonDialog = false;
    }

    /// <summary>
    /// Shows the tap power floating text at the main panel's tap power marker. A temporary object
    /// in the effects container gives the text a position above the dim layer, and the text returns
    /// to its old parent afterwards.
    /// </summary>
    private IEnumerator UpgradeTapPowerSequence(CharacterData characterData)
    {
        bool complete = false;
        Character character = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, characterData);


        var textParent = _upgradeFloatingTextContainer.transform.parent;

        // The temporary object is placed at the marker's world position; the text is then parented
        // to it with zero local position so it sits exactly there.
        var temp = new GameObject("Temp");
        temp.transform.SetParent(HudManager.instance.effectsContainer, false);

        temp.transform.position = _mainCharacterPanel.tapPowerUpgradeTransform.position;
            
        _upgradeFloatingTextContainer.transform.SetParent(temp.transform, false);
        _upgradeFloatingTextContainer.transform.localPosition = Vector3.zero;

        _upgradeFloatingTextContainer.transform.SetAsLastSibling();

        yield return new WaitForEndOfFrame();
                        

        _upgradeFloatingText.Run(character, UpgradePerkType.TapPower, () => 
            {
                complete = true;
            });       


        // The Run callback sets complete, so this resumes only when the floating text has
        // finished.
        yield return new WaitUntil(() => complete);

        _upgradeFloatingTextContainer.transform.SetParent(textParent);

        Destroy(temp);
    }

    /// <summary>
    /// For repeater characters only, lifts the repeater timer into the effects container and plays
    /// each perk the character has at its current level, one after another, before putting the
    /// timer back.
    /// </summary>
    private IEnumerator UpgradeRepeaterSequence(CharacterData characterData)
    {
        bool isCharacterRepeater = RepeaterUtilities.IsCharacterRepeater(characterData);

        if(isCharacterRepeater)
        {
            //Character needed to get our current level
            var character = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, characterData);

            //container info
            var mapMainCharacterContainer = _mainCharacterPanel.GetCharacter(characterData);
            var mapRepeaterCharacter = mapMainCharacterContainer.mapCharacter as MapRepeaterCharacter;

            //Repeater Timer specifics
            var repeaterTimer = mapRepeaterCharacter.repeaterTimer;
            repeaterTimer.gameObject.SetActive(true);

            var repeaterTimerContainer = mapRepeaterCharacter.repeaterTimerContainer;

            //original parent
            var originalParent = repeaterTimer.transform.parent;

            //Temp setup to put the Text Container in our Current HUD
            var temp = new GameObject("Temp");
            temp.transform.SetParent(HudManager.instance.effectsContainer, false);

            temp.transform.position = repeaterTimerContainer.position;
            
            repeaterTimer.transform.SetParent(temp.transform, false);
            repeaterTimer.transform.localPosition = Vector3.zero;

            repeaterTimer.transform.SetAsLastSibling();

            yield return new WaitForEndOfFrame();

            // Perk types are checked in enum declaration order, and only those the character data
            // grants at the current level are played.
            foreach (UpgradePerkType upgradePerkType in Enum.GetValues(typeof(UpgradePerkType)))
            {
                if (characterData.HasUpgradePerkAtLevel(upgradePerkType, character.level))
                {
                    repeaterTimer.PlayPermanentBonus(character, upgradePerkType);

                    while (!repeaterTimer.permanentDisplayDone)
                    {
                        yield return null;
                    }
                }
            }

            //Cleanup back to the original parent and destroy temp gameobject
            repeaterTimer.transform.SetParent(originalParent);
            // The timer has already been returned to its original parent, so destroying the
            // temporary object does not destroy the timer.
            Destroy(temp);
        }
    }

    public bool BusinessSparkleSequenceActive ()
    {
        return _businessSparkleSequenceActive;
    }

    /// <summary>
    /// Does nothing when the business has no panel on the current map.
    /// </summary>
    public void SetBusinessPayoutOverride (Business business, double payoutOverride)
    {
        MapPanelItem mapPanel = GetMapPanelItem (business.businessData);

        if (null != mapPanel)
        {
            mapPanel.timer.payoutDisplayOverride = payoutOverride;
        }
    }

    /// <summary>
    /// For each panel whose business the character affects, sets the timer's payout display to what
    /// the business paid at the character's previous upgrade level.
    /// </summary>
    public void SetBusinessPayoutOverrides (CharacterData characterData)
    {
        GameObject business = _mapBusinessList.GetNthBusinessPanel(0);

        int count = 0;

        while (null != business)
        {
            var mapPanelItem = business.GetComponent<MapPanelItem>();

            if (null != mapPanelItem)
            {
                bool containsCharacter = mapPanelItem.ContainsCharacter (characterData);
                // A character counts for a panel if it affects all businesses, sits on that panel,
                // or names that panel's business as its upgrade business.
                bool isUpgradeCharacter = (characterData.upgradeBusinessData == mapPanelItem.businessData);

                if (characterData.affectAllBusinesses || containsCharacter || isUpgradeCharacter)
                {
                    Business businessToOverride = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, mapPanelItem.businessData);
                    Character characterGettingEquipped = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, characterData);

                    SetBusinessPayoutOverride (businessToOverride, businessToOverride.GetPreviousCharacterUpgradeLevelPayout(characterGettingEquipped));
                }
            }

            count++;
            business = _mapBusinessList.GetNthBusinessPanel(count);
        }
    }

    /// <summary>
    /// Plays a business upgrade. Steps run in order: hide the HUD, start the upgrade controller,
    /// dim everything but this panel, scroll to it, wait 0.3 and 1.3 seconds around enabling
    /// upgrade animations, show the floating text, then undo the dim and restore the HUD. The flags
    /// set here are cleared at the end.
    /// </summary>
    public IEnumerator ShowBusinessUpgrade(Business business)
    {
        InvokeMapScreenSequenceStarted ();
        _businessSparkleSequenceActive = true;
        yield return new WaitForEndOfFrame();

        MapPanelItem mapPanel = GetMapPanelItem (business.businessData);
        MapPanelBusinessUpgradeController upgradeController = mapPanel.GetComponent<MapPanelBusinessUpgradeController>();

        List<MapPanelItem> mapPanelList = new List<MapPanelItem> ();
        mapPanelList.Add (mapPanel);

        mapPanel.StartBusinessSparkle();
        ShowMultiplierButton (false);
        HideNonCinematicMapElements ();

        if (null != _notificationsPanel)
        {
            _notificationsPanel.ShowArrows (false);
        }

        HudManager.instance.HideTopHud ();
        HudManager.instance.HideBottomHud ();

        // Keeps the HUD hidden if the screen is re-entered during the sequence; reset to false
        // near the end.
        ScreenManager.instance.hideHudOnMap = true;

        SequenceService.instance.delaySequence = true;

        if (null != CoryManager.instance)
        {
            CoryManager.instance.LeaveGameObject (mapPanel.gameObject);

        }

        // Cory is sent away from the panel before the upgrade starts and then moved back to the
        // remembered container.
        upgradeController.StartUpgrade(business.GetUpgradeLevel());

        if (null != CoryManager.instance)
        {
            CoryManager.instance.MoveTo(_initialCoryManagerParentContainer);
        }

        // Cleared before the dim starts so the wait below cannot pass on a value left by an
        // earlier sequence.
        _dimReady = false;

        StartCoroutine (DimMapScreen (mapPanelList, true));

        yield return new WaitWhile (() => !_dimReady );

        AudioController.instance.PlayOneShot ( DataManager.instance.audioConfigurationData.businessUpgrade.asset, 1f );

        // Scrolling starts only after the dim is ready; the loop below waits for DoneScrolling to
        // clear delaySequence.
        ScrollToFrame (mapPanel.gameObject, DoneScrolling);

        while (SequenceService.instance.delaySequence)
        {
            yield return null;
        }

        yield return new WaitForSeconds (0.3f);

        AllowMapPanelUpgradeAnimations (true);

        yield return new WaitForSeconds (1.3f);

        // Text and sparkle are moved above the dim layer for the floating text and returned to
        // this screen after the dim is removed.
        _upgradeFloatingTextContainer.transform.SetParent(HudManager.instance.effectsContainer, true);
        _upgradeFloatingTextContainer.transform.SetAsLastSibling();

        _businessSparkles.transform.SetParent(HudManager.instance.effectsContainer, true);
        _businessSparkles.transform.SetAsLastSibling();

        ShowUpgradeFloatingText (business.GetUpgradePerkTypes (), mapPanel);

        while(this.isFloatingTextActive())
        {
            yield return null;
        }

        // Removed only after the floating text has finished, so the highlighted panel stays in
        // focus throughout.
        PlotPointDialog.dimScreen.GetComponent<DimScreen>().removeDim();
            
        upgradeController.FinishUpgrade(business.GetUpgradeLevel());

        // The goal display is set up directly here, and the flag is set so the next screen entry
        // does it too.
        _callGoalReadyOnScreenEnter = true;
        _goalDisplay.Setup();

        yield return new WaitForEndOfFrame();

        _upgradeFloatingTextContainer.transform.SetParent(GetComponent<Transform>(), true);
        _businessSparkles.transform.SetParent(GetComponent<Transform>(), true);

        HideAllMapPanelHudElements (false);

        if (null != _notificationsPanel)
        {
            _notificationsPanel.ShowArrows (true);
        }

        ShowMultiplierButton (true);
        ScreenManager.instance.hideHudOnMap = false;
        HudManager.instance.ShowTopHud (true);
        HudManager.instance.ShowBottomHud (true);
        _liquorAdController.Show ();

        _businessSparkleSequenceActive = false;

        InvokeMapScreenSequenceComplete ();
    }

    /// <summary>
    /// Shows a perk bonus on one business without dimming: scrolls to it, plays the floating text,
    /// refreshes the goal display and restores the panel HUD.
    /// </summary>
    public IEnumerator ShowBusinessBonus (Business business, UpgradePerkType upgradePerkType, double multiplier, double oldMultiplier)
    {
        InvokeMapScreenSequenceStarted ();
        _businessSparkleSequenceActive = true;
        
        yield return new WaitForEndOfFrame();

        MapPanelItem mapPanel = GetMapPanelItem (business.businessData);
        mapPanel.StartBusinessSparkle();

        HideNonCinematicMapElements ();

        ScrollToFrame (mapPanel.gameObject, DoneScrolling);

        while (SequenceService.instance.delaySequence)
        {
            yield return null;
        }

        // Plays at normal speed, unlike the fast default used by other callers.
        ShowUpgradeFloatingText (upgradePerkType, mapPanel, multiplier, oldMultiplier, false);

        while (this.isFloatingTextActive())
        {
            yield return null;
        }

        _callGoalReadyOnScreenEnter = true;
        _goalDisplay.Setup();

        yield return new WaitForEndOfFrame();

        HideAllMapPanelHudElements (false);

        if (null != _notificationsPanel)
        {
            _notificationsPanel.ShowArrows (true);
        }
        _liquorAdController.Show ();

        _businessSparkleSequenceActive = false;

        InvokeMapScreenSequenceComplete ();

    }

    /// <summary>
    /// True while a floating text sequence has not yet reached the end that clears its coroutine
    /// field.
    /// </summary>
    public bool isFloatingTextActive()
    {
        return !(null == _upgradeFloatingTextCoroutine);
    }

    /// <summary>
    /// Reveals a character: plays any plot point for its level, then, if the character is on the
    /// map, hides the HUD, dims, scrolls to it, reveals it and plays the follow-up for its kind.
    /// The reveal flag is cleared and the completion event raised even when the character is not on
    /// the map.
    /// </summary>
    private IEnumerator RevealCharacterSequence(CharacterData characterData)
    {
        InvokeMapScreenSequenceStarted ();
        yield return new WaitForEndOfFrame();

        var character = UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, characterData);

        var plotPointSequenceData = characterData.GetPlotPointSequenceDataForLevel (character.level);

        // The plot point dialog runs first; its close callback sets complete and the reveal
        // continues only after it.
        if (null != plotPointSequenceData)
        {
            bool complete = false;

            PlotPointDialog.ShowPlotPointSequence (plotPointSequenceData, null, () => { complete = true; }, true, false, true);

            while (!complete)
            {
                yield return null;
            }
        }

        // The character must sit on a business panel or on the main character panel; otherwise the
        // whole visual reveal is skipped.
        MapPanelItem mapPanel = GetMapPanelForCharacter(_characterToReveal);

        if (null != mapPanel || (null != _mainCharacterPanel && _mainCharacterPanel.ContainsCharacter(_characterToReveal)))
        {
            bool isMainPanelCharacter = (null != _mainCharacterPanel) && _mainCharacterPanel.ContainsCharacter(_characterToReveal);

            // Classification example: a business modifier with TapPower influence gets the tap
            // power follow-up; a repeater gets the repeater follow-up; every other character,
            // including business modifiers with One influence, gets the business sparkle sequence.
            bool isBusinessModifierCharacter = (_characterToReveal.characterRoleType == CharacterRoleType.BusinessModifier);
            bool isTapPowerCharacter = (isBusinessModifierCharacter && _characterToReveal.businessInfluence == BusinessInfluence.TapPower);
            bool characterAffectsOneBusiness = (isBusinessModifierCharacter && _characterToReveal.businessInfluence == BusinessInfluence.One);     
            bool isRepeaterCharacter = RepeaterUtilities.IsCharacterRepeater(_characterToReveal);

            bool isBusinessCharacter = (!isTapPowerCharacter && !isRepeaterCharacter);

            if(null != _notificationsPanel)
            {
                _notificationsPanel.ShowArrows(false);
            }

            ShowMultiplierButton (false);
            HideNonCinematicMapElements ();

            //need this to wait to make sure layout gets calculated since we spawn flyout character and SOFT characters which cause resize
            while(!this.canInteract)
            {
                yield return null;
            }

            yield return new WaitForEndOfFrame();

            // Cory is shown for the reveal when the revealed character is Cory's data.
            if (_mainCharacterPanel.IsCoryData (_characterToReveal))
            {
                _mainCharacterPanel.ShowCory(true);
            }

            // Tap power and repeater characters have no business panels to highlight, so the dim
            // then covers the map with only main characters kept when requested.
            List<MapPanelItem> affectedMapPanels = new List<MapPanelItem> ();

            if (isBusinessCharacter)
            {
                affectedMapPanels = _mapBusinessList.GetMapPanelList(_characterToReveal);
            }

            // could be upgrade, which doesn't have a mapPanel
            _dimReady = false;
            StartCoroutine (DimMapScreen (affectedMapPanels, true, isMainPanelCharacter));

            while (!_dimReady)
            {
                yield return null;
            }

            // A panel character is scrolled to on its panel; a main panel character is scrolled to
            // through its container.
            if (null != mapPanel)
            {
                mapPanel.StartBusinessSparkle();
                ScrollToFrame (mapPanel.gameObject, DoneScrolling);
            }
            else
            {
                MapMainCharacterContainer mainCharacterContainer = _mainCharacterPanel.GetCharacter(characterData);
                ScrollToFrame (mainCharacterContainer.gameObject, DoneScrolling);
            }

            while (SequenceService.instance.delaySequence)
            {
                yield return null;
            }

            if (null != mapPanel)
            {
                mapPanel.RevealCharacter(_characterToReveal);
            }
            else
            {
                _mainCharacterPanel.RevealCharacter(_characterToReveal);
            }

            // The panel or main panel reveal triggers ShowCharacterSparkle, which sets this flag;
            // SparkleDone clears it.
            while (_characterSparkleActive)
            {
                yield return null;
            }

            // Each follow-up runs as a nested coroutine and finishes before the dim is removed
            // below.
            if (isBusinessCharacter)
            {
                yield return StartCoroutine(SparkleBusinessesSequence(_characterToReveal));
            }
            else if (isTapPowerCharacter)
            {
                yield return StartCoroutine(UpgradeTapPowerSequence(_characterToReveal));
            }
            else if (isRepeaterCharacter)
            {
                yield return StartCoroutine(UpgradeRepeaterSequence(_characterToReveal));
            }

            PlotPointDialog.dimScreen.GetComponent<DimScreen>().removeDim();

            // A main panel character that upgrades a single business whose panel is not on the
            // current map gets the off-season upgrade dialog, and the sequence waits until that
            // dialog reports it is done.
            if (isMainPanelCharacter && characterAffectsOneBusiness)
            {                
                var isBusinessOnMap = (_mapBusinessList.GetMapPanelItem(_characterToReveal.upgradeBusinessData) != null);
                
                if(!isBusinessOnMap)
                {
                    inOffSeasonDialog = true;
                    ScreenManager.instance.ShowDialogAsync<OffSeasonUpgradeDialog>("OffSeasonUpgradeDialog", true, false, (OffSeasonUpgradeDialog dialog) => 
                    {
                        dialog.Setup(UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, _characterToReveal), this.OnOffSeasonDialogDone);
                    });

                    yield return new WaitUntil(() => !this.inOffSeasonDialog);
                }
            }

            UnblockCoryHide();

            // Cory is hidden again only when Cory was revealed and Cory automates at least one
            // business.
            if ((null != CoryManager.instance) && (CoryManager.instance.NumberOfAutomatedBusinesses() > 0) 
                && _mainCharacterPanel.IsCoryData (_characterToReveal))
            {
                _mainCharacterPanel.ShowCory (false, true);
            }

            ShowMultiplierButton (true);
            HideAllMapPanelHudElements (false);

            if (null != _notificationsPanel)
            {
                _notificationsPanel.ShowArrows(true);
            }

            _liquorAdController.Show();
        }

        // Cory hiding is unblocked on every path, including when the character was not on the map.
        if (null != _mainCharacterPanel)
        {
            _mainCharacterPanel.blockCoryHide = false;
        }

        ScreenManager.instance.inCharacterRevealSequence = false;

        InvokeMapScreenSequenceComplete ();

    }

    /// <summary>
    /// Marks ScreenManager as inside a business sparkle sequence and restarts the build sequence,
    /// stopping any earlier one; BuildBusinessSequence clears the mark at its end.
    /// </summary>
    public void ShowBusinessBuild(Business businessToBuild)
    {
        ScreenManager.instance.inBusinessSparkleSequence = true;

        if (null != _businessBuildCoroutine)
        {
            StopCoroutine(_businessBuildCoroutine);
            _businessBuildCoroutine = null;
        }

        _businessBuildCoroutine = StartCoroutine(BuildBusinessSequence(businessToBuild));
    }

    /// <summary>
    /// Plays the build of a new business once the panel's own new-business presentation and plot
    /// point have finished. When the business has no panel, only the start and completion events
    /// run and the mark is cleared.
    /// </summary>
    private IEnumerator BuildBusinessSequence(Business businessToBuild)
    {
        InvokeMapScreenSequenceStarted ();
        yield return new WaitForEndOfFrame();

        var mapPanel = GetMapPanelItem(businessToBuild.businessData);

        // wait for new business stuff to finish

        while(null != mapPanel && (mapPanel.inNewBusinessPresentation || mapPanel.inNewBusinessPlotPoint))
        {
            yield return null;
        }

        if (null != mapPanel)
        {   
            if (null != _notificationsPanel)
            {
                _notificationsPanel.ShowArrows (false);
            }

            ShowMultiplierButton (false);
            HideNonCinematicMapElements ();

            List<MapPanelItem> affectedMapPanels = new List<MapPanelItem> ();

            affectedMapPanels.Add (mapPanel);

            // Set before the upgrade controller starts; ScrollToFrame below sets it again and
            // DoneScrolling clears it.
            SequenceService.instance.delaySequence = true;

            mapPanel.GetComponent<MapPanelBusinessUpgradeController>().StartUpgrade(businessToBuild.GetUpgradeLevel());

            // fix for no dim screen lock up on first time boot
            _dimReady = false;
            // Only the business is highlighted, without its characters or the main characters.
            StartCoroutine (DimMapScreen (affectedMapPanels, false, false));

            // The overlay is released and hidden while the dim is still being prepared.
            ScreenManager.instance.keepOverlayActive = false;
            ScreenManager.instance.HideOverlay ();

            yield return new WaitWhile (() => !_dimReady );

            _businessSparkles.transform.position = mapPanel.businessSparkleLoc.position;

            _businessSparkles.transform.SetParent(HudManager.instance.effectsContainer, true);
            // Cleared before the build so the wait below only covers the sparkle that the build
            // starts through PlayBusinessSparkle.
            _businessSparklesActive = false;

            ScrollToFrame (mapPanel.gameObject, DoneScrolling);

            while (SequenceService.instance.delaySequence)
            {
                yield return null;
            }

            mapPanel.BuildBusiness (businessToBuild.GetUpgradeLevel());

            while (_businessSparklesActive)
            {
                yield return null;
            }

            // The sparkle goes back under this screen before the dim is removed.
            _businessSparkles.transform.SetParent(this.transform, true);

            PlotPointDialog.dimScreen.GetComponent<DimScreen>().removeDim();

            mapPanel.GetComponent<MapPanelBusinessUpgradeController>().FinishUpgrade(businessToBuild.GetUpgradeLevel());
            
            ShowMultiplierButton (true);

            HideAllMapPanelHudElements (false);

            if (null != _notificationsPanel)
            {
                _notificationsPanel.ShowArrows (true);
            }
            _liquorAdController.Show ();
        }

        ScreenManager.instance.inBusinessSparkleSequence = false;

        InvokeMapScreenSequenceComplete ();

    }

    public void ShowMultiplierButton (bool show)
    {
        if (null != _multiplier)
        {
            _multiplier.Show (show);
        }
    }

    /// <summary>
    /// Plays the small sparkle at a character and sets _characterSparkleActive until the Sparkle
    /// callback runs SparkleDone.
    /// </summary>
    public void ShowCharacterSparkle(Vector3 charLoc, Rect charRect)
    {
        if (null != _characterSparkles)
        {
            // Shifts the sparkle down by half the character's height; a rect 200 high gives a
            // local offset of -100 on y.
            Vector3 charCenterOffset = new Vector3 (0f, -charRect.size.y / 2f);

            _characterSparkleActive = true;
            _characterSparkles.transform.position = charLoc;
            // The offset is applied in the sparkle's current parent space before it moves to the
            // effects container, keeping its world position.
            _characterSparkles.transform.localPosition += charCenterOffset;
            _characterSparkles.transform.SetParent(HudManager.instance.effectsContainer, true);
            _characterSparkles.gameObject.SetActive(true);

            _characterSparkles.GetComponent<Sparkle>().Setup(SparkleDone);
            _characterSparkles.SetTrigger ("SparkleSmall");
            AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.sparkleEffect.asset, 1f);
        }
    }

    /// <summary>
    /// Returns the sparkle under this screen and releases the reveal sequence waiting on the flag.
    /// </summary>
    private void SparkleDone()
    {
        _characterSparkles.transform.SetParent(GetComponent<Transform>(), true);
        _characterSparkleActive = false;
    }

    /// <summary>
    /// Builds the background list, the top cap and the business panels from the businesses active
    /// in the current season, in the season's order.
    /// </summary>
    private void SetupBusinessDisplay()
    {
        List<BusinessData> businessList = 
            SeasonService.instance.currentSeasonData.activeBusinesses.ConvertAll (item => item.businessData);

        // The background list is cleared before setup so a new season does not keep the previous
        // season's backgrounds.
        _mapBusinessBGList.Clear();
        _mapBusinessBGList.Setup(businessList);
        _mapScreenTopCap.Setup(businessList);
        _mapBusinessList.Setup (businessList);
    }

    public MapPanelItem GetMapPanelItem (BusinessData businessData)
    {
        return _mapBusinessList.GetMapPanelItem(businessData);
    }

    /// <summary>
    /// Plays the perk text on every business of the current season in turn; the sequence is not
    /// tracked, so it cannot be stopped through this screen.
    /// </summary>
    public void ShowAllBusinessUpgradeFloatingText(List<UpgradePerkType> upgradePerkTypes, Character character = null)
    {
        StartCoroutine(ShowAllBusinessUpgradeFloatingTextSequence(upgradePerkTypes, character));
    }

    /// <summary>
    /// Waits for each business's floating text to finish before starting the next one.
    /// </summary>
    private IEnumerator ShowAllBusinessUpgradeFloatingTextSequence(List<UpgradePerkType> upgradePerkTypes, Character character)
    {
        for(int i = 0; i < SeasonService.instance.currentSeasonData.activeBusinesses.Count; i++)
        {
            MapPanelItem mapPanel = _mapBusinessList.GetMapPanelItem(SeasonService.instance.currentSeasonData.activeBusinesses[i].businessData as BusinessData);
            ShowUpgradeFloatingText(upgradePerkTypes, mapPanel, character);

            while (this.isFloatingTextActive())
            {
                yield return null;
            }
        }
    }

    #region Scrolling

    /// <summary>
    /// Raises onScrollMap for each change of the scroll position.
    /// </summary>
    private void HandleScroll(Vector2 position)
    {
        if (null != onScrollMap)
        {
            onScrollMap ();
        }
    }

    /// <summary>
    /// Starts a smooth scroll that centres the object and holds other sequences through
    /// delaySequence until the scroll finishes; with no callback given, DoneScrolling clears
    /// delaySequence at the end.
    /// </summary>
    public void ScrollToFrame(GameObject gameObject, Action onScrollComplete = null)
    {
        // Enforce a Delay in any other sequence due to the fact that it takes approximate 2 seconds for the
        // map to scroll over to the proper spot based on our current smooth scroll.
        // As it is it would cause the skip button to appear out of sync
        SequenceService.instance.delaySequence = true;

        // A scroll already running is stopped and its callback run at once, so anything waiting on
        // it is released.
        if (null != _scrollingCoroutine)
        {
            StopCoroutine(_scrollingCoroutine);
            _scrollingCoroutine = null;

            if (null != _scrollCompleteCallback)
            {
                _scrollCompleteCallback.Invoke();
                _scrollCompleteCallback = null;
            }
        }

        // Set again because the callback run above may have been DoneScrolling, which clears the
        // flag.
        SequenceService.instance.delaySequence = true;

        // The target is converted into the content's local space, the same space used in
        // ScrollToCenter.
        Vector3 targetPosition = _mapScroller.content.InverseTransformPoint(gameObject.transform.position);

        if (null == onScrollComplete)
        {
            onScrollComplete = DoneScrolling;
        }

        _scrollingCoroutine = StartCoroutine(ScrollToCenter(targetPosition, onScrollComplete));
    }

    /// <summary>
    /// Called when the user touches the scroller: any scripted scroll stops and its callback runs,
    /// so waiting sequences continue from wherever the map is.
    /// </summary>
    public void HandleOnTouchScroller()
    {
        if (null != _scrollingCoroutine)
        {
            StopCoroutine(_scrollingCoroutine);
            _scrollingCoroutine = null;

            if (null != _scrollCompleteCallback)
            {
                _scrollCompleteCallback.Invoke();
                _scrollCompleteCallback = null;
            }
        }
    }

    /// <summary>
    /// Replaces any scroll in progress with a scroll to the starting position; the stopped scroll's
    /// callback is not run here and is replaced when the new scroll starts.
    /// </summary>
    private void ScrollToStartingPosition()
    {
        if (null != _scrollingCoroutine)
        {
            StopCoroutine(_scrollingCoroutine);
        }

        _scrollingCoroutine = StartCoroutine(ScrollToStartingPositionCoroutine());
    }

    /// <summary>
    /// Waits a frame for the layout, then scrolls to the bottom extension of the map, adjusted for
    /// the viewport, footer and character section.
    /// </summary>
    private IEnumerator ScrollToStartingPositionCoroutine()
    {
        yield return new WaitForEndOfFrame();

        // Calculate final extents
        Vector2 target = _mapScroller.content.InverseTransformPoint(_mapBgExtension.transform.position);
        var artConfig = DataManager.instance.coreConfigurationData.artConfigurationData;
        var activeMapConfigurationData = GetActiveMapConfigData(UserData.current.contentMode);

        // Worked example: a viewport 1600 high adds 800, a footer of 200 subtracts 200 and a
        // section extension of 300 adds 300, moving the target up by 900 from the extension's
        // position.
        float viewportOffset = _mapScroller.viewport.rect.height / 2;
        float footerOffset = artConfig.footerHeight;

        target.y += viewportOffset;
        target.y -= footerOffset;
        target.y += activeMapConfigurationData.mapCharacterSectionExtension;

        yield return ScrollToCenter(target, DoneScrolling);
    }

    /// <summary>
    /// Scrolls so the given content point is centred, by easing the normalized scroll position
    /// along _scrollCurve. The duration in seconds is about the distance in normalized units, and
    /// the callback stored in _scrollCompleteCallback runs once at the end.
    /// </summary>
    private IEnumerator ScrollToCenter(Vector2 contentPosition, Action onScrollComplete = null)
    {
        // The viewport rect's centre is added so the target point ends up in the middle of the
        // view rather than at its edge.
        Vector2 target = contentPosition + _mapScroller.viewport.rect.center;

        Rect contentRect = _mapScroller.content.rect;
        // The scrollable range is the content size minus the viewport size, the distance the
        // content can actually move on each axis.
        Rect scrollRangeRect = new Rect(contentRect.position, new Vector2(contentRect.width - _mapScroller.viewport.rect.width, contentRect.height - _mapScroller.viewport.rect.height));

        Vector2 currentNormalized = _mapScroller.normalizedPosition;
        // Example: content 3000 high with its rect position at 0 in a viewport 1000 high gives a
        // range of 2000; a target y of 500 gives a normalized y of 0.25. Values outside the range
        // clamp to 0 or 1.
        Vector2 targetNormalized = new Vector2(Mathf.Clamp01(target.x / scrollRangeRect.max.x), Mathf.Clamp01(target.y / scrollRangeRect.max.y));
        Vector2 dV = targetNormalized - currentNormalized;

        // The normalized distance doubles as the duration: moving from y 1 to y 0.4 gives 0.6, so
        // the scroll lasts about 0.6 seconds.
        float distanceModifier = dV.magnitude;

        float t = 0f;

        var scrollCurve = _scrollCurve;

        // Stored in the field rather than only in a local so that ScrollToFrame and
        // HandleOnTouchScroller can run it if this scroll is stopped.
        _scrollCompleteCallback = onScrollComplete;

        while (t < 1f)
        {
            // At a frame time of 0.02 and a distance of 0.6, t grows by about 0.033 per frame,
            // about 30 frames in all; a distance of 0 makes the step infinite, which clamps to 1
            // and ends the loop on its first pass.
            t += Time.deltaTime / distanceModifier;

            t = Mathf.Clamp01(t);

            _mapScroller.normalizedPosition = Vector2.LerpUnclamped(currentNormalized, targetNormalized, scrollCurve.Evaluate(t));
            
            // No extra frame is waited after the final position is set, so the callback runs in
            // the same frame.
            if (t < 1f)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        if (null != _scrollCompleteCallback)
        {
            _scrollCompleteCallback.Invoke();
            _scrollCompleteCallback = null;
        }

        yield break;
    }

    #endregion

    #region Breakpoints

    /// <summary>
    /// Adds a breakpoint sequence to its owner's queue. A task is started only when the queue goes
    /// from empty to one entry; later sequences for the same owner are picked up by the task
    /// already running, because the head stays queued until it has played.
    /// </summary>
    public void EnqueueBreakpointSequence (BreakpointSequenceData sequence)
    {
        if (null == sequence)
        {
            return;
        }

        if (!_queuedBreakpointSequences.ContainsKey (sequence.owner))
        {
            _queuedBreakpointSequences.Add (sequence.owner, new Queue<BreakpointSequenceData> () );
        }

        var queue = _queuedBreakpointSequences [sequence.owner];
        queue.Enqueue (sequence);

        // Example: the first sequence makes the count 1 and starts a task; a second added while
        // the first plays makes it 2 and starts nothing; after both have played the queue is empty
        // and the next sequence starts a new task.
        if (queue.Count == 1)
        {
            TaskManager.TaskState task = TaskManager.CreateTask (StartBreakpointSequence (queue));
            _currentBreakpointTasks.Add (task);
            // The task removes itself from the tracked list when it finishes, successfully or not.
            task.Finished += (bool finishSuccesful) =>
                {
                    _currentBreakpointTasks.Remove (task);
                };

            task.Start ();
        }
    }

    /// <summary>
    /// Event content uses the event map configuration; None, Permanent and any other mode use the
    /// regular map configuration.
    /// </summary>
    public MapConfigurationData GetActiveMapConfigData (UserData.Content contentMode)
    {
        MapConfigurationData configurationData;

        switch (contentMode)
        {
            case UserData.Content.TimeLimitedEvent:
            configurationData = DataManager.instance.eventData.mapConfiguration;
            break;
            case UserData.Content.None:
            case UserData.Content.Permanent:
            default:
            configurationData = DataManager.instance.mapConfigurationData;
            break;
        }

        return configurationData;
    }

    /// <summary>
    /// Creates the reward object for a breakpoint under its owning panel and registers it with the
    /// sequence. Cash rewards use the cash prefab, crates of liquors the liquor prefab and every
    /// other crate the card prefab.
    /// </summary>
    public void CreateBreakpointReward(BreakpointSequenceData sequence)
    {
        if (null == sequence)
        {
            return;
        }

        GameObject rewardPrefab = null;
        var configurationData = GetActiveMapConfigData(UserData.current.contentMode);

        if (sequence.rewardIsCash)
        {
            rewardPrefab = configurationData.cashBreakpointPrefab;
        }
        else if (sequence.crateReward.GetCrateContentType() == CrateContentType.Liquors)
        {
            rewardPrefab = configurationData.liquorBreakpointPrefab;
        }
        else // assuming cards
        {
            rewardPrefab = configurationData.cardBreakpointPrefab;
        }

        // No object is created when the chosen configuration has no prefab for that reward kind.
        if (null != rewardPrefab)
        {
            Transform rewardParent = sequence.owner.breakpointRewardParent;
            GameObject rewardObject = GameObject.Instantiate (rewardPrefab);
            // worldPositionStays false keeps the prefab's local layout under the reward parent.
            rewardObject.transform.SetParent (rewardParent, false);
            BreakpointRewardBase rewardElement = rewardObject.GetComponent<BreakpointRewardBase> ();
            rewardElement.Setup (sequence);
            sequence.AddGameObject (rewardObject);
        }

    }

    /// <summary>
    /// Null and unknown sequences are ignored.
    /// </summary>
    public void RemoveBreakpointSequenceData (BreakpointSequenceData sequence)
    {
        if (null == sequence)
        {
            return;
        }

        if (_currentBreakpointSequences.Contains (sequence))
        {
            _currentBreakpointSequences.Remove (sequence);
        }
    }

    /// <summary>
    /// Stops every breakpoint task, interrupts each owner and each queued sequence, then interrupts
    /// the sequences that had started playing, leaving all collections empty.
    /// </summary>
    public void InterruptBreakpointSequences ()
    {
        foreach (var task in _currentBreakpointTasks)
        {
            task.Stop ();
        }

        _currentBreakpointTasks.Clear ();

        foreach (var kvp in _queuedBreakpointSequences)
        {
            kvp.Key.InterruptBreakpointSequence ();

            foreach ( var sequence in kvp.Value )
            {
                sequence.InterruptSequence ();
            }

            kvp.Value.Clear ();
        }

        _queuedBreakpointSequences.Clear ();

        foreach (var sequence in _currentBreakpointSequences)
        {
            sequence.InterruptSequence ();
        }
        _currentBreakpointSequences.Clear ();
    }

    /// <summary>
    /// Counts queued and started sequences; a sequence that is playing is still at the head of its
    /// queue and also in the started list, so it adds two to the count.
    /// </summary>
    public int GetBreakpointSequenceCount ()
    {
        int count = 0;

        foreach (var kvp in _queuedBreakpointSequences)
        {
            count += kvp.Value.Count;
        }

        count += _currentBreakpointSequences.Count;

        return count;
    }

    /// <summary>
    /// Empties the breakpoint collections on screen entry without stopping tasks or interrupting
    /// sequences.
    /// </summary>
    private void CleanUpBreakpointsOnScreenEnter()
    {
        _currentBreakpointTasks.Clear ();

        foreach (var kvp in _queuedBreakpointSequences)
        {
            kvp.Value.Clear ();
        }

        _queuedBreakpointSequences.Clear ();

        _currentBreakpointSequences.Clear ();
    }

    /// <summary>
    /// Plays the owner's queue in order: each sequence is added to the started list, played until
    /// its callback fires, followed by the configured delay when it is above zero, and only then
    /// dequeued.
    /// </summary>
    private IEnumerator StartBreakpointSequence (Queue<BreakpointSequenceData> queue)
    {
        if (null == queue)
        {
            yield break;
        }

        while (queue.Count > 0)
        {
            var sequence = queue.Peek ();

            _currentBreakpointSequences.Add (sequence);

            bool complete = false;

            sequence.PlaySequence (() => 
                {
                    complete = true;
                } );

            yield return new WaitUntil (() => complete);

            float delay = DataManager.instance.mapConfigurationData.breakPointSequenceDelay;

            if (delay > 0.0f)
            {
                yield return new WaitForSeconds (delay);
            }

            queue.Dequeue ();
        }
    }

    #endregion    

    /// <summary>
    /// Returns Cory to the idle animation if Cory exists.
    /// </summary>
    public void StopCoryAnimation ()
    {
        if (null != CoryManager.instance)
        {
            CoryManager.instance.PlayAnimation(CoryManager.Animation.Idle);
        }
    }

    /// <summary>
    /// Moves Cory to the first active placement on the business panel and plays the left or right
    /// animation for the panel's orientation, or sends Cory back to the remembered container when
    /// no placement is active. It then waits until CoryAnimationDone reports the animation
    /// finished.
    /// </summary>
    public IEnumerator SetAndPlayCoryAnimation(BusinessData businessData)
    {
        _coryAnimationReady = false;
        var item = GetMapPanelItem(businessData);

        CoryPlacement[] coryPlacements = item.GetComponentsInChildren<CoryPlacement> ();

        Transform newCoryLocation = null;

        for (int i = 0; i < coryPlacements.Length; i++)
        {
            if (coryPlacements [i].gameObject.activeInHierarchy)
            {
                newCoryLocation = coryPlacements [i].coryContainer;

                if (null != CoryManager.instance)
                {
                    CoryManager.instance.MoveTo (newCoryLocation);
                }

                var animation = (item.businessOrientation == MapPanelItem.BusinessOrientation.Left) 
                    ? CoryManager.Animation.Left : CoryManager.Animation.Right;

                if (null != CoryManager.instance)
                {
                    CoryManager.instance.PlayAnimation(animation);

                }
                break;
            }
        }

        // Unity's bool conversion of the Transform is false when no placement was found.
        if (!newCoryLocation && null != CoryManager.instance)
        {
            CoryManager.instance.MoveTo (_initialCoryManagerParentContainer);
        }

        while (!_coryAnimationReady)
        {
            yield return null;
        }

        yield return null;
    }

    /// <summary>
    /// Called when Cory's business animation ends; releases SetAndPlayCoryAnimation and restarts
    /// Cory's automation animation.
    /// </summary>
    public void CoryAnimationDone()
    {
        _coryAnimationReady = true;
        if (null != CoryManager.instance)
        {
            CoryManager.instance.StartAutomationAnimation();
        }
    }

    /// <summary>
    /// Does nothing when no event button container is assigned.
    /// </summary>
    public void SetEventButtonActive(bool state)
    {
        if (null != _eventButtonContainer)
        {
            _eventButtonContainer.gameObject.SetActive(state);
        }
    }

    /// <summary>
    /// False when the goal display or its reward tracker is missing.
    /// </summary>
    public bool isRewardTrackerAnimating()
    {
        bool state = false;

        if (null != goalDisplay && null != goalDisplay.rewardTracker)
        {
            state = goalDisplay.rewardTracker.isAnimating;
        }

        return state;
    }

    #region Private Methods

    /// <summary>
    /// Hides the goal, every panel's HUD (starting each panel's sparkle), sets Cory idle and hides
    /// the liquor ad; the sequences undo this with HideAllMapPanelHudElements(false) and the liquor
    /// ad's Show.
    /// </summary>
    private void HideNonCinematicMapElements()
    {
        GoalService.instance.HideGoal ();
        HideAllMapPanelHudElements (true);

        if (null != CoryManager.instance)
        {
            CoryManager.instance.PlayAnimation(CoryManager.Animation.Idle);
        }

        _liquorAdController.Hide ();
    }

    #endregion

    /// <summary>
    /// The two invokers raise the sequence events only when a handler is subscribed.
    /// </summary>
    private void InvokeMapScreenSequenceStarted ()
    {
        if (null != onMapScreenSequenceStarted)
        {
            onMapScreenSequenceStarted ();
        }
    }
        
    private void InvokeMapScreenSequenceComplete()
    {
        if (null != onMapScreenSequenceComplete)
        {
            onMapScreenSequenceComplete ();
        }   
    }
}
