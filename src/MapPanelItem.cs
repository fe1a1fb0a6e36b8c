/*
 * Drives one business tile on the map. Setup binds the tile to the user's Business for a
 * BusinessData, wires its buttons, and subscribes to business, user-data, trade, goal and
 * multi-buy events; OnDestroy removes those subscriptions. Most handlers call UpdateDisplay, which
 * only sets flags, and LateUpdate turns them into at most one ForceUpdateDisplay per frame. That
 * redraw switches between an unbuilt layout (buy button) and a built layout (upgrade bubble,
 * level, timer, customers), then sets the collect and auto-collect buttons. A reached breakpoint
 * starts a coroutine that grants a crate, queues reward sequences on the map screen, and closes
 * the crate once they have played.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SoltaVex;
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Mentor;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Also acts as a camera-crew parent: Setup registers it with the map screen's liquor ad controller
/// and OnDestroy unregisters it. Setup must run before anything else, because most members
/// dereference _business and _mapScreen.
/// </summary>
public class MapPanelItem : MonoBehaviour, ICameraCrewParent
{
    /// <summary>
    /// Right leaves the boss unflipped and mirrors revealed characters; any other value mirrors the
    /// boss and leaves characters unflipped. Values start at 1, so the default value 0 falls into
    /// those else branches.
    /// </summary>
    public enum BusinessOrientation
    {
        Left = 1,
        Right = 2
    }

    [SerializeField]
    private RectTransform _customerContainer;

    [SerializeField]
    private MapPanelCharacters _characters;

    [SerializeField]
    private GameObject _bossContainer;

    [SerializeField]
    private Transform _businessContainer;

    [SerializeField]
    private Button _buyButton;

    [SerializeField]
    private TextMeshProUGUI _buyingCostText;

    [SerializeField]
    private Image _buyButtonNotification;

    [SerializeField]
    private TextMeshProUGUI _buyButtonBuildText;

    [SerializeField]
    private GameObject _levelSpeechBubble;

    /// <summary>
    /// Not serialized; Setup takes it from the Button on _levelSpeechBubble, so the speech bubble
    /// itself is the upgrade control and this is null until Setup runs.
    /// </summary>
    private Button _upgradeButton;

    [SerializeField]
    private Animator _sparkUpgradeAnimator;

    [SerializeField]
    private GameObject _businessSignContainer;

    [SerializeField]
    private TextMeshProUGUI _updgradeCostText;

    [SerializeField]
    private TextMeshProUGUI _updgradeMultiplierText;

    [SerializeField]
    private BusinessTimer _timer;

    [SerializeField]
    private GameObject _levelObject;

    [SerializeField]
    private TextMeshProUGUI _levelText;

    [SerializeField]
    private ProgressBar _levelProgressBar;

    private PulseUI _levelPulse;
    /// <summary>
    /// Holds whether the business is built, refreshed on buy, purchase, build and character events;
    /// OnBusinessPurchased and BuildBusiness use it to show or hide the level speech bubble.
    /// </summary>
    private bool _showLevelUpButton;

    [SerializeField]
    private GameObject _collectButton;

    [SerializeField]
    private Button _autoCollectBuyButton;

    private GameObject _characterGO;
    private Transform _eventCharacterTransform;
    private Button _eventCharacterSpriteButton;
    private Button _eventCharacterSpeechBubbleButton;
    private Transform _bossCharacterTransform;
    private Button _bossSpriteButton;
    private Button _bossSpeechBubbleButton;
    private GameObject _characterPrefab;

    [SerializeField]
    private int _businessDisappearingTime;
    private Button _businessSpritebutton;
    private TimerService.TimerEventRequest _buyButtonTimer;
    private TimerService.TimerEventRequest _levelSpeechBubbleTimer;
    private PulseUI _businessSpritePulse;
    private PulseUI _timerPulse;

    [SerializeField]
    private Transform _businessSparkleLoc;

    [SerializeField]
    private Transform _upgradeFloatingTextLoc;

    [SerializeField]
    private TextMeshProUGUI _debugText;

    [SerializeField]
    private RectTransform _breakpointRewardParent;

    [SerializeField]
    private Animator _progressBarAnimator;

    [SerializeField]
    private Animator _progressBarSparkleAnimator;

    [SerializeField]
    private Sprite _automationAvailable;

    [SerializeField]
    private Sprite _automationNotAvailable;

    [SerializeField]
    private Image _automationIcon;

    [SerializeField]
    private Transform _cameraCrewParent;

    public Transform businessContainer { get { return _businessContainer;} }
    public Button buyButton { get { return _buyButton; } }
    public GameObject mainBusinessSign { get { return _levelSpeechBubble; } }
    public Button upgradeButton { get { return _upgradeButton; } }
    public GameObject businessSignContainer { get { return _businessSignContainer; } }
    public BusinessTimer timer { get { return _timer; } }
    public GameObject collectButton { get { return _collectButton; } }
    public Button autoCollectBuyButton { get { return _autoCollectBuyButton; } }
    public Transform businessSparkleLoc { get { return _businessSparkleLoc; } }
    public Transform upgradeFloatingTextLoc { get { return _upgradeFloatingTextLoc; } }
    public RectTransform breakpointRewardParent { get { return _breakpointRewardParent;} }

    private Business _business;
    public Business business { get { return _business; } }

    private BusinessData _businessData;
    public BusinessData businessData { get { return _businessData; } }

    private BusinessOrientation _businessOrientation;
    public BusinessOrientation businessOrientation { get { return _businessOrientation;} }

    private MapScreen _mapScreen;
    private LiquorAdCameraCrew _cameraCrew;

    // In new business presentation mode
    private bool _inNewBusinessPresentation;
    public bool inNewBusinessPresentation { get { return _inNewBusinessPresentation;} }

    // In new business plot point mode
    private bool _inNewBusinessPlotPoint;
    public bool inNewBusinessPlotPoint { get { return _inNewBusinessPlotPoint;} }

    private MapPanelBusinessUpgradeController _displayController;

    /// <summary>
    /// True between StartBusinessSparkle and UpdateAfterBusinessSparkle. While set, the collect
    /// button stays hidden, a hidden timer is not re-shown, and the auto-collect button is hidden.
    /// </summary>
    private bool _inSparkleSequence;
    /// <summary>
    /// The plot-point state seen on the previous Update, so a redraw fires only when it changes.
    /// </summary>
    private bool _inPlotPoint;

    /// <summary>
    /// Pending-redraw flags set by UpdateDisplay and consumed in LateUpdate.
    /// </summary>
    private bool _updateDisplayAtEndOfFrame;
    private bool _showCustomerEffectOnUpdateDisplay;

    private float _initialSparkleSpeed = 1f;

    /// <summary>
    /// Order matters here. _business and the display controller are set before the timer,
    /// characters and handlers use them. Business events are subscribed before StartProduction, so
    /// events raised once production starts reach this tile. The first draw runs at once, not
    /// deferred.
    /// </summary>
    public void Setup(BusinessData businessData, BusinessOrientation orientation, MapScreen mapScreen)
    {
        _mapScreen = mapScreen;
        _mapScreen.liquorAdController.AddCameraCrewParent(this);

        // The tile's Business is the current user's record for this data, so progress shown here
        // is the player's saved state.
        _business = UserData.current.GetUpgradeableFromData<Business>(UpgradeableType.Business, businessData);
        _businessData = businessData;
        _businessOrientation = orientation;

        _debugText.text = string.Empty;

        _displayController = GetComponent<MapPanelBusinessUpgradeController>();
        _displayController.Init();

        AssetManager.Instance.LinkImageShaders(_displayController.gameObject);

        _displayController.SetSignOrientation();

        _buyButton.onClick.AddListener(BuyButtonTapped);
        _upgradeButton = _levelSpeechBubble.GetComponent<Button>();
        _upgradeButton.onClick.AddListener(UpgradeButtonTapped);

        _timer.Setup(_business);

        Button collectButton = _collectButton.GetComponent<Button>();
        collectButton.onClick.AddListener(CollectPayoutTapped);

        _autoCollectBuyButton.onClick.AddListener(BuyAutoCollectTapped);

        // Every subscription in this method has a matching removal in OnDestroy. Add and remove
        // them in pairs, or destroyed tiles will keep receiving events.
        _business.onProductionCompleted += OnBusinessProductionCompleted;
        _business.onBreakpointReached += OnBreakPointReached;
        _business.onPurchased += OnBusinessPurchased;
        _business.onBusinessBuilt += OnBusinessBuilt;
        _business.onShowBossEvent += OnShowBossEvent;
        _business.onRemoveBossEvent += RemoveBossEvent;
        _business.onUpgraded += OnBusinessUpgraded;
        _business.onUpgradeMultiplierUpdated += onUpgradeMultiplierUpdated;

        _business.StartProduction();

        _characters.Setup(_business);

        if (_progressBarAnimator != null) {
            _progressBarAnimator.SetTrigger("Idle");
        }

        // Passing false means customers already unlocked at load appear without the glow animation
        // and sound.
        ForceUpdateDisplay(false);

        UserData.current.onCashChanged += UpdateBuyUpgradeButtonsOnCashChanged;
        UserData.current.onCurrencyOffsetChanged += UpdateBuyUpgradeButtonsOnCurrencyOffsetChanged;
        UserData.current.onAscensionStarted += UpdateAfterAscension;
        UserData.current.onGlobalBonusChanged += UpdateGlobalBonusChanged;

        UserData.current.onCharacterAdded += HandleCharacterAdded;

        TradeService.instance.onTradeAvailable += HandleTradeAvailable;
        GoalService.instance.onGoalCompleted += HandleGoalCompleted;

        TradeService.instance.onTradeComplete += HideTrade;
        TradeService.instance.onTradeCancelled += HideTrade;

        // Called once with null to apply the initial built state; the handler does not read its
        // argument.
        HandleCharacterAdded(null);

        UpdateSpeechBubblesState();

        MultiBuyService.instance.OnMultiBuyStateChanged += HandleMultiBuyStateChanged;
        RefreshNotifications();
        // The boss image starts hidden and is flipped to face the opposite way from revealed
        // characters for the same orientation.
        Image boss = _bossContainer.GetComponent<Image>();
        boss.gameObject.SetActive(false);
        
        if (_businessOrientation == BusinessOrientation.Right)
        {
            boss.transform.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            boss.transform.localScale = new Vector3(-1, 1, 1);
        }
    }

    public void OnScreenEnter(Business upgradedBusiness)
    {
    }

    public void StartBusinessProduction()
    {
        _business.StartProduction();
    }

    /// <summary>
    /// The implicit Unity bool check skips tiles whose display controller has no upgrade animator.
    /// </summary>
    public void AllowUpgradeAnimation(bool allowUpgradeAnim)
    {
        if (_displayController.BusinessUpgradeAnimator)
        {
            _displayController.BusinessUpgradeAnimator.SetBool("CanShowUpgrade", allowUpgradeAnim);
        }
    }

    /// <summary>
    /// Linear search of the data's associated characters using ==. It returns false for an empty
    /// list.
    /// </summary>
    public bool ContainsCharacter(CharacterData characterData)
    {
        for (int businessIndex = 0; businessIndex < _business.businessData.associatedCharacters.Count; ++businessIndex)
        {
            CharacterData currentCharacter = _business.businessData.associatedCharacters[businessIndex];
            if (characterData == currentCharacter)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The collect notification is removed before the unsubscriptions. Clearing _business last
    /// makes Update, OnEnable, UpdateDisplay and RefreshNotifications return early if they run
    /// after this.
    /// </summary>
    public void OnDestroy()
    {
        if (_mapScreen.notificationsPanel.IsNotificationRegistered(_collectButton))
        {
            _mapScreen.notificationsPanel.RemoveNotification(_collectButton);
        }

        _mapScreen.liquorAdController.RemoveCameraCrewParent(this);

        _business.onProductionCompleted -= OnBusinessProductionCompleted;
        _business.onBreakpointReached -= OnBreakPointReached;
        _business.onPurchased -= OnBusinessPurchased;
        _business.onBusinessBuilt -= OnBusinessBuilt;
        _business.onShowBossEvent -= OnShowBossEvent;
        _business.onRemoveBossEvent -= RemoveBossEvent;
        _business.onUpgraded -= OnBusinessUpgraded;
        _business.onUpgradeMultiplierUpdated -= onUpgradeMultiplierUpdated;

        UserData.current.onCashChanged -= UpdateBuyUpgradeButtonsOnCashChanged;
        UserData.current.onCurrencyOffsetChanged -= UpdateBuyUpgradeButtonsOnCurrencyOffsetChanged;
        UserData.current.onAscensionStarted -= UpdateAfterAscension;
        UserData.current.onGlobalBonusChanged -= UpdateGlobalBonusChanged;
        UserData.current.onCharacterAdded -= HandleCharacterAdded;

        TradeService.instance.onTradeAvailable -= HandleTradeAvailable;
        GoalService.instance.onGoalCompleted -= HandleGoalCompleted;

        TradeService.instance.onTradeComplete -= HideTrade;
        TradeService.instance.onTradeCancelled -= HideTrade;

        MultiBuyService.instance.OnMultiBuyStateChanged -= HandleMultiBuyStateChanged;

        _characters.Cleanup();

        _business = null;
    }

    public List<GameObject> GetCharacterObjects()
    {
        return _characters.GetCharacterImages();
    }

    /// <summary>
    /// A character's index in associatedCharacters selects the image slot with the same index. For
    /// example, the character at index 2 fills the third image, so the list order must match the
    /// order of the images.
    /// </summary>
    public void RevealCharacter(CharacterData characterData)
    {
        for (int businessIndex = 0; businessIndex < _business.businessData.associatedCharacters.Count; ++businessIndex)
        {
            CharacterData currentCharacter = _business.businessData.associatedCharacters[businessIndex];
            if (currentCharacter == characterData)
            {
                GameObject characterGO = _characters.GetNthCharacterImage(businessIndex).gameObject;
                if (null != characterGO)
                {
                    Image characterButtonImage = characterGO.GetComponent<Image>();
                    if (null != characterButtonImage)
                    {
                        // The character's small prefab is placed under the image's transform, and
                        // preserveAspect keeps the image from stretching.
                        CostumeDisplay.AddAndScalePrefabToTransform(characterData.smallPrefab, characterButtonImage.transform);
                        characterButtonImage.preserveAspect = true;
                    }
                    characterGO.SetActive(true);
                    // Characters are mirrored opposite to the boss: scale -1 on Right and +1 on
                    // Left.
                    if (_businessOrientation == BusinessOrientation.Right)
                    {
                        characterGO.transform.localScale = new Vector3(-1, 1, 1);    
                    }
                    else
                    {
                        characterGO.transform.localScale = new Vector3(1, 1, 1);
                    }

                    RectTransform characterRect = characterGO.GetComponent<RectTransform>();
                    if (null != characterRect)
                    {
                        // The sparkle is placed at the character's world position and sized by its
                        // rect.
                        _mapScreen.ShowCharacterSparkle(characterGO.transform.position, characterRect.rect);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The configured customer count for the level decides how many leading children of
    /// _customerContainer are shown. For example, a count of 3 with 5 children turns children 0–2
    /// on and 3–4 off. Only children that switch from hidden to shown in this call glow, and one
    /// sound plays for the whole batch however many glow.
    /// </summary>
    private void SetCustomersVisible(int businessLevel, bool allowNewEffect)
    {
        int numCustomersUnlocked = DataManager.instance.coreConfigurationData.GetCustomerLevel(businessLevel);
        
        bool playGlowSound = false;

        for (int i = 0; i < _customerContainer.childCount; i++)
        {
            Transform customerIcon = _customerContainer.GetChild(i);

            if (null != customerIcon)
            {
                bool visible = i < numCustomersUnlocked;
                bool visibleAlready = customerIcon.gameObject.activeSelf;

                // Calls SetActive only on a change, so repeated redraws do not re-trigger
                // activation.
                if (customerIcon.gameObject.activeSelf != visible) {
                    customerIcon.gameObject.SetActive(visible);
                }    

                if (allowNewEffect && !visibleAlready && visible)
                {
                    Animator glowAnim = null;
                    // A lookup by type name that returns the same component as
                    // GetComponent<Animator>(). A child without an Animator still counts toward
                    // the sound.
                    glowAnim = customerIcon.gameObject.GetComponent("Animator") as Animator;
                    playGlowSound = true;
                    if (null != glowAnim)
                    {
                        glowAnim.SetTrigger("Glow");
                    }
                }
            }
        }

        if (playGlowSound)
        {
            Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.customerAppears.asset);
        }
    }

    /// <summary>
    /// Runs every frame. The debug text follows the global setting even before Setup has run.
    /// </summary>
    void Update()
    {
        if (_debugText.gameObject.activeSelf != BaseGameController.instance.settings.showBusinessDebugText)
        {
            _debugText.gameObject.SetActive(BaseGameController.instance.settings.showBusinessDebugText);
        }

        // Due to 2017 API timing changes we need to check for the business not being
        // initialized only after it has been set up for business display
        if (null == _business)
        {
            return;
        }
        // The level bar shows progress toward the next breakpoint, as a ratio read from the
        // business.
        _levelProgressBar.progress = _business.NextBreakpointProgressRatio();

        // The start and the end of a plot point redraw the tile, so the automation hides during it.
        bool inPlotPoint = PlotPointDialog.activePlotPointCount > 0;
        // Passes false, so this plot-point redraw plays no customer glow.
        if (_inPlotPoint != inPlotPoint) {
            UpdateDisplay(false);
        }
        _inPlotPoint = inPlotPoint;

        // While a plot point is active, the collect button is forced off unless the map screen
        // marks it as the active plot-point button. Otherwise this branch only turns the button
        // on, when production has stopped, cash is waiting and no sparkle is running; turning it
        // off is left to ForceUpdateDisplay and CollectPayoutTapped.
        if (PlotPointDialog.activePlotPointCount > 0 && !ScreenManager.instance.mapScreen.IsActivePlotPointButton(_collectButton.gameObject)) {
            _collectButton.SetActive(false);
        } else if (!_business.IsProducing() && _business.IsCashWaiting() && !_collectButton.activeSelf) {
            _collectButton.SetActive(!_inSparkleSequence);
        }
    }

    /// <summary>
    /// Both flags are cleared before ForceUpdateDisplay, so an UpdateDisplay call made during the
    /// redraw queues another one for the next frame instead of being lost. Notifications are
    /// refreshed every frame regardless.
    /// </summary>
    private void LateUpdate()
    {
        if (_updateDisplayAtEndOfFrame)
        {
            _updateDisplayAtEndOfFrame = false;

            bool showCustomerEffect = _showCustomerEffectOnUpdateDisplay;
            _showCustomerEffectOnUpdateDisplay = false;

            ForceUpdateDisplay(showCustomerEffect);
        }

        RefreshNotifications();
    }

    /// <summary>
    /// Before Setup, _business is null and nothing happens; after Setup, re-enabling the tile
    /// queues a redraw.
    /// </summary>
    protected void OnEnable()
    {
        if (null == _business)
        {
            return;
        }

        UpdateDisplay();
    }

    /// <summary>
    /// Ignored while screen buttons are locked, a character reveal is running, or any business
    /// sparkle is running. The first accepted tap purchases the business and later taps build it.
    /// Breakpoint sequences still queued on the map screen are interrupted.
    /// </summary>
    public void BuyButtonTapped()
    {
        if (HudManager.instance.canUseScreenButtons && !ScreenManager.instance.inCharacterRevealSequence && !ScreenManager.instance.inBusinessSparkleSequence && !ScreenManager.instance.mapScreen.BusinessSparkleSequenceActive())
        {
            Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.businessUpgrade.asset);

            if (!_business.purchased)
            {
                _business.Purchase();
            }
            else
            {
                _business.Build();
            }


            if (ScreenManager.instance.mapScreen.GetBreakpointSequenceCount() > 0)
            {
                ScreenManager.instance.mapScreen.InterruptBreakpointSequences();
            }

            _showLevelUpButton = _business.isBuilt;
            
            UpdateDisplay();
        }
    }

    /// <summary>
    /// The character argument is not read, which lets Setup call this with null.
    /// </summary>
    public void HandleCharacterAdded(Character character)
    {
        _showLevelUpButton = _business.isBuilt;
        UpdateDisplay();
    }

    public void HandleGoalCompleted(GoalTargetData goalTargetData)
    {
        UpdateDisplay();
    }

    private void NewBusinessSequenceDone()
    {
        _inNewBusinessPresentation = false;
    }

    private void NewBusinessPlotPointDone()
    {
        _inNewBusinessPlotPoint = false;
    }

    /// <summary>
    /// Both flags are raised before the dialog opens. The dialog's completion callback clears the
    /// presentation flag, and the loop polls it once per frame. With no unlock plot point, the
    /// plot-point flag is cleared immediately. Otherwise the intro sequence runs only after the
    /// dialog ends, and its callback clears the flag. Other code can poll inNewBusinessPresentation
    /// and inNewBusinessPlotPoint to wait for each stage.
    /// </summary>
    private IEnumerator NewBusinessSequence()
    {
        _inNewBusinessPresentation = true;
        _inNewBusinessPlotPoint = true;

        ScreenManager.instance.ShowDialogAsync<NewBusinessDialog>("NewBusinessDialog", true, false, (dialog) => {
            dialog.Setup(_business, NewBusinessSequenceDone);
        });

        if (null == _businessData.unlockBusinessPlotPoint)
        {
            _inNewBusinessPlotPoint = false;
        }

        while (_inNewBusinessPresentation)
        {
            yield return null;
        }

        if (null != _businessData.unlockBusinessPlotPoint)
        {
            PlotPointDialog.ShowBusinessUnlockIntroSequence(_businessData, NewBusinessPlotPointDone);
        }
    }

    /// <summary>
    /// The speech bubble follows isBuilt at this moment, so it stays hidden for a business that is
    /// purchased but not yet built.
    /// </summary>
    public void OnBusinessPurchased(BusinessBase business)
    {
        StartCoroutine(NewBusinessSequence());

        _showLevelUpButton = _business.isBuilt;
        _levelSpeechBubble.SetActive(_showLevelUpButton);
    }

    public void OnBusinessBuilt(Business business)
    {
        // The build presentation is delegated to the map screen.
        ScreenManager.instance.mapScreen.ShowBusinessBuild(business);
    }

    public void BuildBusiness(int newBusinessLevel)
    {
        _showLevelUpButton = _business.isBuilt;
        // Starts the map-screen sparkle for this tile, passing false, then syncs the speech bubble
        // with the built state.
        ScreenManager.instance.mapScreen.PlayBusinessSparkle(false, this);

        if (null != _levelSpeechBubble)
        {
            _levelSpeechBubble.SetActive(_showLevelUpButton);
        }
    }

    /// <summary>
    /// Both pulses are null-checked because neither is assigned in this class.
    /// </summary>
    public void OnBusinessUpgraded(IUpgradeable business)
    {
        if (_timerPulse != null)
        {
            _timerPulse.Play();
        }

        if (_levelPulse != null)
        {
            _levelPulse.Play();
        }
    }

    public void onUpgradeMultiplierUpdated(Business business)
    {
        // Lets the production timing follow the new multiplier.
        business.RecalculateProductionStartTime();
    }

    /// <summary>
    /// Besides the screen-button lock and character reveal, both the map screen's sparkle sequence
    /// and sparkle state must be idle. MultiBuyService returns the cost and sets the customer count
    /// through the ref argument. Both are passed to AddCustomers, and the redraw is queued before
    /// the spark and short-glow animations start.
    /// </summary>
    public void UpgradeButtonTapped()
    {
        if (HudManager.instance.canUseScreenButtons && !ScreenManager.instance.inCharacterRevealSequence && !_mapScreen.BusinessSparkleSequenceActive() && !_mapScreen.BusinessSparkleActive())
        {
            Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.buyCustomer.asset, 1.0f);

            int multiBuyCount = 0;
            double multiBuyCost = MultiBuyService.instance.GetCost(_business, true, ref multiBuyCount);
            _business.AddCustomers(multiBuyCount, multiBuyCost);
            UpdateDisplay();

            if (_sparkUpgradeAnimator != null)
            {
                _sparkUpgradeAnimator.SetTrigger("Spark");
            }

            if (_progressBarAnimator != null)
            {
                _progressBarAnimator.SetTrigger("GlowShort");
            }
        }
    }

    /// <summary>
    /// Only businesses that have a trade react; the other tiles ignore the broadcast.
    /// </summary>
    public void HandleTradeAvailable(CharacterData characterData)
    {
        if (_business.HasTrade())
        {
            _characters.ShowTrade();
            UpdateDisplay();
        }
    }

    public void HideTrade()
    {
    }

    public void OnShowBossEvent()
    {
    }

    public void RemoveBossEvent()
    {
    }

    /// <summary>
    /// The buy and upgrade controls are left as they are. Passing false keeps the timer visible.
    /// </summary>
    public void HideHudElements(bool hideTimer = true)
    {
        if (null != _collectButton)
        {
            _collectButton.gameObject.SetActive(false);
        }

        if (hideTimer && null != _timer)
        {
            _timer.gameObject.SetActive(false);
        }

        if (null != _autoCollectBuyButton)
        {
            _autoCollectBuyButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The redraw is skipped for businesses whose timer duration, at the current level and
    /// reduction multiplier, is 0.5 or less. For example, 0.3 skips the redraw and 2 queues one, so
    /// very fast cycles do not queue a redraw on every completion.
    /// </summary>
    private void OnBusinessProductionCompleted(Business business)
    {
        double timerDuration = business.businessData.GetTimerDuration(business.level, business.timerReductionMultiplier);
        if (timerDuration > 0.5)
        {
            UpdateDisplay();
        }
    }

    /// <summary>
    /// Customers for the new level are shown right away with the glow. The crate sequence runs only
    /// when the current season has active data for this business.
    /// </summary>
    private void OnBreakPointReached(BusinessData.Breakpoint breakpoint)
    {
        SetCustomersVisible(_business.level, true);

        var activeBusinessData = SeasonService.instance.currentSeasonData.GetActiveBusinessData(businessData);
        if (activeBusinessData != null)
        {
            StartCoroutine(BreakpointSequence(breakpoint, activeBusinessData));
        }
    }

    private void OnPayoutCollected()
    {
    }

    /// <summary>
    /// The payout is read after CollectProduction and added to cash. An equal negative offset is
    /// then registered under a group id, which the loot explosion's completion callback clears. For
    /// example, a payout of 500 adds 500 cash and an offset of -500 until the animation finishes.
    /// Production restarts immediately, and the button is hidden so it cannot be tapped twice.
    /// </summary>
    public void CollectPayoutTapped()
    {
        _business.CollectProduction();

        double cashToCollect = _business.GetCurrentPayout();
        UserData.current.AddCurrency(UserData.Currency.Cash, cashToCollect);

        int groupId = UserData.current.AddCurrencyOffset(UserData.Currency.Cash, -cashToCollect);

        LootExplosion.Explode(LootType.cash, cashToCollect, new LootExplosion.SpawnParameters(_collectButton.transform.position, "Products"), new LootExplosion.MentorParameters(false, string.Empty, string.Empty), new LootExplosion.OffsetParameters(true, groupId), null, null, () => {
            UserData.current.ClearCurrencyOffset(groupId);
        });
        _business.StartProduction();

        _collectButton.SetActive(false);

        Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.cashCollect.asset);
    }

    /// <summary>
    /// The tile redraws when the dialog closes, so a purchase made in the dialog hides the button.
    /// </summary>
    public void BuyAutoCollectTapped()
    {
        Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);
        ScreenManager.instance.ShowDialogAsync<BuyAutoCollectDialog>("BuyAutoCollectDialog", true, false, (dialog) =>
        {
            dialog.Show(_business);
            dialog.onClosed += (closedDialog) => {
                UpdateDisplay();
            };
        });
    }
    
    /// <summary>
    /// The collect button counts as notifying when cash is waiting. With a trade, a current trade
    /// also counts; without one, an unbuilt business the player can afford counts. For example, a
    /// cost of 100 with 150 cash adds the notification. This test uses raw cash, not the
    /// offset-adjusted value. The panel is touched only when its state differs, so calling this
    /// every frame changes nothing while the state holds.
    /// </summary>
    private void RefreshNotifications()
    {
        if (_mapScreen.notificationsPanel == null || _business == null)
        {
            return;
        }

        bool collectableCashWaiting = _business.HasTrade()
            ? _business.IsCashWaiting() || UserData.current.tradeState.currentTradeData != null
            : _business.IsCashWaiting() || (!_business.isBuilt && UserData.current.cash >= _businessData.buyingCost);

        if (collectableCashWaiting != _mapScreen.notificationsPanel.IsNotificationRegistered(_collectButton))
        {
            if (collectableCashWaiting)
            {
                _mapScreen.notificationsPanel.AddNotification(_collectButton, gameObject, _collectButton.GetComponent<RectTransform>());
            }
            else
            {
                _mapScreen.notificationsPanel.RemoveNotification(_collectButton);
            }
        }
    }

    /// <summary>
    /// The speech bubble is shown for a built business and hidden otherwise.
    /// </summary>
    public void UpdateSpeechBubblesState()
    {
        if (_business.isBuilt)
        {
            int multiBuyCount = 0;
            MultiBuyService.instance.GetCost(_business, true, ref multiBuyCount);

            if (null != _levelSpeechBubble)
                _levelSpeechBubble.SetActive(true);
        }
        else
        {
            if (null != _levelSpeechBubble)
                _levelSpeechBubble.SetActive(false);
        }
    }

    /// <summary>
    /// Delegates to the timer, which also needs the orientation to lay out the sequence.
    /// </summary>
    public void PlayBreakpointSequence(BreakpointSequenceData sequence)
    {
        _timer.PlayBreakpointSequence(sequence, _businessOrientation);
    }

    public void InterruptBreakpointSequence()
    {
        _timer.InterruptBreakpointSequence();
    }

    /// <summary>
    /// Both arguments are ignored; any cash change queues a redraw.
    /// </summary>
    private void UpdateBuyUpgradeButtonsOnCashChanged(UserData user, double availableCash)
    {
        UpdateDisplay();
    }

    private void UpdateBuyUpgradeButtonsOnCurrencyOffsetChanged(UserData.Currency currency, UserData.Content contentMode)
    {
        // Only cash offsets in the player's current content mode affect this tile's buttons.
        if (UserData.Currency.Cash == currency && contentMode == UserData.current.contentMode)
        {
            UpdateDisplay();
        }
    }

    /// <summary>
    /// UpdateDisplay is deferred to LateUpdate, while the speech bubble state is applied at once.
    /// </summary>
    private void HandleMultiBuyStateChanged()
    {
        UpdateDisplay();
        UpdateSpeechBubblesState();
    }

    private void UpdateAfterAscension()
    {
        UpdateDisplay();
        UpdateSpeechBubblesState();
    }

    private void UpdateGlobalBonusChanged()
    {
        UpdateDisplay();
    }

    public void StartBusinessSparkle()
    {
        _inSparkleSequence = true;
    }

    /// <summary>
    /// Clears the flag before queuing the redraw, so that redraw can restore the timer and collect
    /// button.
    /// </summary>
    public void UpdateAfterBusinessSparkle()
    {
        _inSparkleSequence = false;

        UpdateDisplay();
    }

    public void UpdateAfterEventTransition()
    {
        // Breakpoints are recomputed before the redraw so the level bar and customers use the new
        // values.
        _business.UpdateBreakpoints();
        UpdateDisplay();
    }

    public void UpdateAfterGoalComplete()
    {
        UpdateDisplay();
    }

    /// <summary>
    /// Only sets flags; LateUpdate does the drawing, so several calls in one frame cost a single
    /// redraw. Once any call in a frame asks for the customer effect, it stays on until LateUpdate
    /// consumes it. For example, calls with false then true give true, and true then false also
    /// give true.
    /// </summary>
    private void UpdateDisplay(bool showCustomerEffect = true)
    {
        if (null == _business)
            return;

        _updateDisplayAtEndOfFrame = true;

        if (!_showCustomerEffectOnUpdateDisplay)
        {
            _showCustomerEffectOnUpdateDisplay = showCustomerEffect;
        }
    }

    /// <summary>
    /// Affordability uses the offset-adjusted cash. The season's active data is looked up once and
    /// used for the auto-collect button at the end.
    /// </summary>
    private void ForceUpdateDisplay(bool showCustomerEffect = true)
    {
        if (null == _business)
            return;

        double cash = UserData.current.GetCurrencyQuantityWithOffset(UserData.Currency.Cash);
        _characters.UpdateCharacterDisplay();

        var activeBusinessData = SeasonService.instance.currentSeasonData.GetActiveBusinessData(_business.businessData);

        // Unbuilt layout: the buy button is shown with the buying cost and the "BUILD!" label.
        // Level, auto-collect and payout capsule are hidden, and customers are set for level 0
        // without the glow effect.
        if (!_business.isBuilt)
        {
            if (null != _levelSpeechBubble && _levelSpeechBubble.activeSelf)
            {
                _levelSpeechBubble.SetActive(false);
            }

            if (!_buyButton.gameObject.activeSelf)
            {
                _buyButton.gameObject.SetActive(true);
            }
            _buyingCostText.text = FormattingUtilities.GetFormattedNumber(_business.businessData.buyingCost);
            _buyButtonBuildText.text = "BUILD!";
            // Enabled only when cash covers the cost. For example, a cost of 100 with 99.9 cash
            // disables it, and the notification badge follows the same test.
            _buyButton.interactable = (cash >= _business.businessData.buyingCost);

            if (null != _buyButtonNotification)
            {
                _buyButtonNotification.gameObject.SetActive(cash >= _business.businessData.buyingCost);
            }

            if (null != _levelObject)
            { 
                _levelObject.SetActive(false);
            }

            if (null != _autoCollectBuyButton)
            {
                _autoCollectBuyButton.gameObject.SetActive(false);
            }

            _timer.UpdateDisplay();
            _timer.gameObject.SetActive(true);
            _timer.ShowPayoutCapsule(false);
            SetCustomersVisible(0, false);
            
        }
        else
        {
            // Built layout: the buy button is swapped for the upgrade bubble.
            if (_buyButton.gameObject.activeSelf)
            {
                _buyButton.gameObject.SetActive(false);
            }
            if (!_upgradeButton.gameObject.activeSelf)
            {
                _upgradeButton.gameObject.SetActive(true);
            }

            int multiBuyCount = 0;
            double multiBuyCost = MultiBuyService.instance.GetCost(_business, true, ref multiBuyCount);

            // A customer count of 0 from MultiBuyService disables the upgrade button and blanks
            // its cost text. Otherwise the button is enabled when cash covers the combined cost.
            if (multiBuyCount > 0)
            {
                _upgradeButton.interactable = (cash >= multiBuyCost);
                _updgradeCostText.text = FormattingUtilities.GetFormattedNumber(multiBuyCost);
            }
            else
            {
                _upgradeButton.interactable = false;
                _updgradeCostText.text = string.Empty;
            }

            // Shows the multi-buy count as plain digits, for example "10", or nothing when the
            // count is 0.
            StringBuilder townupgradeStringBuilder = new StringBuilder(string.Empty);
            if (multiBuyCount > 0)
            {
                townupgradeStringBuilder.Append(multiBuyCount);
            }

            _updgradeMultiplierText.text = townupgradeStringBuilder.ToString();

            if (null != _levelObject)
            {
                _levelObject.SetActive(true);
            }

            // A hidden timer is shown again only outside a sparkle sequence, which lets the
            // sparkle keep it hidden.
            if (!_timer.gameObject.activeSelf)
            {
                if (!_inSparkleSequence)
                {
                    _timer.gameObject.SetActive(true);
                }
            }

            _timer.UpdateDisplay();

            // The payout capsule appears only after the timer reports its permanent display is
            // done.
            if (_timer.permanentDisplayDone)
                _timer.ShowPayoutCapsule(true);

            SetCustomersVisible(_business.level, showCustomerEffect);

            _levelText.text = _business.level.ToString();

            if (BaseGameController.instance.settings.showBusinessDebugText && _business.hasAutoCollect)
            {
                // The cast truncates, so 12.9 per second shows as "12 $/s". The text is written
                // only while debug text is enabled and the business has auto-collect.
                int num = (int)_business.GetCurrentCashPerSecond();
                _debugText.text = num.ToString() + " $/s";
            }
        }

        // The sparkle sequence hides the button outright. Otherwise the button follows
        // IsCashWaiting, except during a plot point that is not aimed at this button, in line with
        // the rule in Update.
        if (_inSparkleSequence)
        {
            _collectButton.gameObject.SetActive(false);
        }
        else if (_collectButton.gameObject.activeSelf != _business.IsCashWaiting())
        {
            if (PlotPointDialog.activePlotPointCount <= 0 || ScreenManager.instance.mapScreen.IsActivePlotPointButton(_collectButton.gameObject))
            {
                _collectButton.gameObject.SetActive(_business.IsCashWaiting());
            }
            else
            {
                _collectButton.gameObject.SetActive(false);
            }
        }

        // The button shows only for a built business that allows auto-collect, does not already
        // have it, and has no sparkle, goal plot point pending or plot point active (a tutorial
        // may wait on this business's collect). A positive minimum goal also requires the
        // player's goal to reach it.
        if (null != _autoCollectBuyButton && null != activeBusinessData)
        {
            // If minimum goal is > 0, status depends on player's goal too
            if (activeBusinessData.autoCollectMinimumGoal > 0)
            {
                _autoCollectBuyButton.gameObject.SetActive(!_business.hasAutoCollect && _business.isBuilt && activeBusinessData.canAutoCollect && UserData.current.goal >= activeBusinessData.autoCollectMinimumGoal && !_inSparkleSequence && !GoalService.instance.goalPlotPointPending && PlotPointDialog.activePlotPointCount <= 0);
            }
            else
            {
                _autoCollectBuyButton.gameObject.SetActive(!_business.hasAutoCollect && _business.isBuilt && activeBusinessData.canAutoCollect && !_inSparkleSequence && !GoalService.instance.goalPlotPointPending && PlotPointDialog.activePlotPointCount <= 0);
            }
        }

        // The icon shows the available sprite only when the requirements are met and a purchase is
        // possible; otherwise it shows the unavailable sprite.
        if (_autoCollectBuyButton.gameObject.activeSelf && null != activeBusinessData && null != _automationIcon)
        {
            if (activeBusinessData.doesMeetAutoCollectRequirements && activeBusinessData.canPurchaseAutoCollect)
            {
                _automationIcon.sprite = _automationAvailable;
            }
            else
            {
                _automationIcon.sprite = _automationNotAvailable;
            }
        }
    }

    /// <summary>
    /// The crate is added to the user before anything waits, so it is granted even if the animation
    /// is cut short. After the sparkle sequence ends and a 0.5 s animation delay passes, each
    /// non-null crate item produces a concrete reward that is queued on the map screen. A
    /// single-item list gets Single; longer lists get Start, Middle…, End by count, so three items
    /// give Start, Middle, End.
    /// </summary>
    private IEnumerator BreakpointSequence(BusinessData.Breakpoint breakpoint, ActiveBusinessData data)
    {
        if (null == data || null == data.breakpointCrateData)
        {
            yield break;
        }

        var crate = data.breakpointCrateData;

        UserData.current.AddCrate(crate.crateType);

        // Wait until we're out of business sparkle
        yield return new WaitWhile(() => ScreenManager.instance.inBusinessSparkleSequence);

        List<CrateItemDataBase> itemsForMentor = new List<CrateItemDataBase>();
        double cashReward = 0;
        _progressBarSparkleAnimator.SetTrigger("Sparkle");
        _progressBarAnimator.SetTrigger("Glow");

        Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.sparkleEffect.asset, 1.0f);
        yield return new WaitForSeconds(.5f);//animation delay

        double breakpointModifier = _business.breakpointModifier;
        List<CrateItemDataBase> items = crate.GetCrateWeightedContents(false);

        int rewardCount = 0;
        int totalRewards = items.Count;
        foreach (CrateItemDataBase item in items)
        {
            if (null == item)
            {
                continue;
            }

            CrateItemDataBase specificItem = item.GenerateReward();

            itemsForMentor.Add(specificItem);
            rewardCount++;
            BreakpointSequenceData.RewardQueueType rewardType;
            if (totalRewards == 1)
            {
                rewardType = BreakpointSequenceData.RewardQueueType.Single;
            }
            else
            {
                if (rewardCount == 1)
                {
                    rewardType = BreakpointSequenceData.RewardQueueType.Start;
                }
                else if (rewardCount == totalRewards)
                {
                    rewardType = BreakpointSequenceData.RewardQueueType.End;
                }
                else
                {
                    rewardType = BreakpointSequenceData.RewardQueueType.Middle;
                }
            }
            BreakpointSequenceData breakpointRewardItem = new BreakpointSequenceData(this, breakpointModifier, specificItem, breakpoint.level, _businessData.name, rewardType);
            ScreenManager.instance.mapScreen.EnqueueBreakpointSequence(breakpointRewardItem);
        }

        yield return new WaitForSeconds(.6f);//EFFECT
        Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.breakpointMultiplier.asset);

        yield return new WaitForSeconds(.8f);//EFFECT
        Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.breakpointReward.asset);

        // Waits until the map screen's whole breakpoint queue is empty, including sequences queued
        // by other tiles, before closing the crate and sending the event.
        yield return new WaitUntil(() => ScreenManager.instance.mapScreen.GetBreakpointSequenceCount() == 0);

        yield return new WaitForSeconds(.5f);

        UserData.current.CloseCrate(crate.crateType);
        // Reports the crate contents collected above to Mentor, with the breakpoint level in the
        // label.
        Mentor.Instance.SendEvent(new TrunkOpenedEvent(_businessData.displayName, $"Breakpoint: {breakpoint.level}", crate.crateType.ToString(), crate.name, cashReward, itemsForMentor));
    }

    public bool IsCameraCrewAssigned()
    {
        return _cameraCrew != null;
    }

    /// <summary>
    /// Available only when CoryManager exists and is not animating on this business.
    /// </summary>
    public bool IsAvailableForCameraCrew()
    {
        return CoryManager.instance != null && !CoryManager.instance.IsAnimatingOnBusiness(_businessData);
    }

    public void AssignCameraCrew(LiquorAdCameraCrew cameraCrew)
    {
        _cameraCrew = cameraCrew;
        // Passing false keeps the crew's local position and scale under the new parent. This
        // tile's own scale is then reset to one.
        _cameraCrew.transform.SetParent(_cameraCrewParent, false);
        transform.localScale = Vector3.one;
    }

    public void RemoveCameraCrew()
    {
        _cameraCrew = null;
    }

    /// <summary>
    /// The explicit interface member returns this component's transform.
    /// </summary>
    Transform ICameraCrewParent.transform
    {
        get { return transform;}
    }
}
