/*
 * Runs the crate-opening dialog: the player drags a crowbar until the crate pops open, then taps
 * through the reward items one at a time on a card reveal. Show records the rewards and builds the
 * visuals. Update tracks the crowbar drag and opens the crate either through an animated chest
 * object, whose Crate component calls FinishCrateOpen when the opening animation exits, or by
 * swapping the icon sprite and calling FinishCrateOpen at once. ShowItem renders the item at
 * _index, and HandleButtonTapped either skips the current animation or advances. After the last
 * item, CloseSequence chains character and costume reveals, closes the crate in user data, forces
 * a remote save, reports the opening and closes the dialog.
 */
using SoltaVex;
using SoltaVex.GenericStore;
using SoltaVex.Services.Mentor;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CrateDialog : DialogBase, ICrateDialog
{
    #region Enum

    /// <summary>
    /// None is the first member, so it is the default value of any unset field of this type.
    /// </summary>
    public enum ChestArt
    {
        None,
        Bronze,
        Silver,
        Gold,
        Police01,
        Police02,
        Police03,
        Police04,
        Timed,
        Legendary
    }

    #endregion

    #region Serialized Members

    [SerializeField]
    protected Image _trunkIcon;
    [SerializeField]
    protected GameObject _trunkObject;
    [SerializeField]
    protected Transform _crowbar;
    [SerializeField]
    protected GameObject _remaining;
    [SerializeField]
    protected TMPro.TextMeshProUGUI _remainingText;
    [SerializeField]
    protected Transform _container;
    [SerializeField]
    protected GameObject _cardObject;
    [SerializeField]
    protected Button _tapArea;
    [SerializeField]
    protected Animator _helper;
    [SerializeField]
    protected EventTrigger _crowBarEventTrigger;
    [SerializeField]
    protected GameObject _crateContinueButton;
    [SerializeField]
    protected FacebookLiquorBonusDisplay _liquorBonusDisplay;

    #endregion

    #region Public Properties

    public CrateData currentCrateData
    {
        get
        {
            return _crateData;
        }
    }

    #endregion

    #region Protected Members

    /// <summary>
    /// Counts down by frame time in Update. Once it drops below zero while the crowbar is
    /// untouched, the helper is shown, one second after the dialog first updates.
    /// </summary>
    protected float _helperTimer = 1f;
    protected Character _charInCrate;
    protected CrateData _crateData;
    protected List<CrateItemDataBase> _rewardItems;
    /// <summary>
    /// Index into _rewardItems of the item being revealed. Only HandleButtonTapped advances it.
    /// </summary>
    protected int _index;
    protected CrateCardReveal _crateCardReveal;

    protected Vector3 _initialCrowBarRotation;

    /// <summary>
    /// True while the crowbar is held, or after the back button forces an open. _isCrateOpen is set
    /// once on opening and is never cleared here, so any later drag is ignored.
    /// </summary>
    protected bool _isCrateOpening;
    protected bool _isCrateOpen;

    private bool _sourceIsIAP;

    protected bool _isHelperShowing;
    protected bool _isFirstItemCash;
    /// <summary>
    /// Starts at the item count and drops by one on each tap that advances. A value of 1 means the
    /// last item is showing, which is when the continue button appears.
    /// </summary>
    protected int _itemsRemaining;

    /// <summary>
    /// Set by ShowItem and cleared by SkipToEndOfAnimation or HandleAnimationComplete. It decides
    /// whether a tap skips the current reveal or moves to the next item.
    /// </summary>
    protected bool _isAnimationPlaying;

    /// <summary>
    /// Filled in Show from the character and costume items, then drained one at a time by
    /// HandleRemainingRewardReveal after the last card.
    /// </summary>
    protected Queue<CharacterData> _newlyAddedCharacters = new Queue<CharacterData>();
    protected Queue<CostumeData> _newlyAddedCostumes = new Queue<CostumeData>();

    protected string _sourceForMentor;
    protected string _subSourceForMentor;
    protected string _itemTypeForMentor;
    protected string _itemNameForMentor;

    protected double _cashRewardForMentor;

    /// <summary>
    /// Gets each reward as ShowItem reveals it and is sent with the trunk-opened event.
    /// </summary>
    protected List<CrateItemDataBase> _rewardListForMentor;

    /// <summary>
    /// When the closed-icon delegate is set, Show uses its sprite and creates no animated chest
    /// object, so opening always takes the icon-swap path.
    /// </summary>
    protected Func<Sprite> _getClosedCrateIcon;
    protected Func<Sprite> _getOpenCrateIcon;

    /// <summary>
    /// Makes Update treat the crate as pried open whatever the crowbar angle is.
    /// </summary>
    protected bool _backButtonOpenCrate;

    /// <summary>
    /// Set only in ShowItem, so until the first reveal has run, HandleBackButtonPressed returns
    /// without doing anything.
    /// </summary>
    protected bool _readyForBackButton;
    #endregion

    #region Unity Methods

    /// <summary>
    /// Keeps the dialog hidden until Show activates it.
    /// </summary>
    protected virtual void Awake()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Show activates the object and then creates _crateCardReveal in the same call, and Start runs
    /// only before the first Update, so the reveal already exists when this subscribes.
    /// </summary>
    protected void Start()
    {
        _crateCardReveal.OnAnimationCompete += HandleAnimationComplete;
    }

    protected void OnDestroy()
    {
        // The reveal is created only in Show. A dialog destroyed without being shown has none to
        // unsubscribe from, and Unity's bool check is also false for a destroyed object.
        if(_crateCardReveal)
        {
            _crateCardReveal.OnAnimationCompete -= HandleAnimationComplete;
        }
    }

    #endregion

    public void SetClosedCrateIconDelegate(Func<Sprite> func)
    {
        _getClosedCrateIcon = func;
    }

    public void SetOpenCrateIconDelegate(Func<Sprite> func)
    {
        _getOpenCrateIcon = func;
    }

    /// <summary>
    /// items must not be null, because it is enumerated and counted below. The card reveal is
    /// created first, because SetupInitialState at the end calls into it.
    /// </summary>
    public void Show(
        double cashReward,
        List<CrateItemDataBase> items,
        CrateData crateData,
        string sourceForMentor,
        string subSourceForMentor,
        string itemTypeForMentor = "",
        string itemNameForMentor = "",
        bool sourceIsIAP = false)
    {
        gameObject.SetActive(true);

        #region Setup Card Reveal

        // The reveal copies the placeholder card's sibling index and position, so it takes that
        // placeholder's place in layout and draw order.
        _crateCardReveal = GameObject.Instantiate(DataManager.instance.coreConfigurationData.crateCardRevealPrefab.asset).GetComponent<CrateCardReveal>();
        _crateCardReveal.transform.SetParent(_container, false);
        _crateCardReveal.transform.SetSiblingIndex(_cardObject.transform.GetSiblingIndex());
        _crateCardReveal.transform.position = _cardObject.transform.position;

        #endregion

        _cashRewardForMentor = cashReward;
        _rewardItems = items;
        _crateData = crateData;
        _sourceForMentor = sourceForMentor;
        _subSourceForMentor = subSourceForMentor;
        _itemTypeForMentor = itemTypeForMentor;
        _itemNameForMentor = itemNameForMentor;
        _sourceIsIAP = sourceIsIAP;

        _rewardListForMentor = new List<CrateItemDataBase>();

        UpdateFacebookFriendsLiquorBonusDisplay();

        _remaining.SetActive(false);

        _crateContinueButton.SetActive(false);

        // A set delegate wins. Otherwise the configured icon is used, and if the configuration
        // also supplies a chest object, that animated chest replaces the icon. With no crate data
        // the icon is left as it is.
        if(null != _crateData)
        {
            if(_getClosedCrateIcon != null)
            {
                _trunkIcon.sprite = _getClosedCrateIcon();
            }
            else
            {
                _trunkIcon.sprite = DataManager.instance.coreConfigurationData.GetChestIconForType(_crateData.chestArt, true);
                var chestObject = DataManager.instance.coreConfigurationData.GetChestObjectForType(_crateData.chestArt, true);
                if (chestObject != null)
                {
                    _trunkObject = GameObject.Instantiate(chestObject);
                    if (_trunkObject != null)
                    {
                        _trunkObject.transform.SetParent(_trunkIcon.transform.parent, false);
                        _trunkObject.transform.SetSiblingIndex(_trunkIcon.transform.GetSiblingIndex());
                        _trunkObject.GetComponent<Animator>().SetTrigger("Closed");
                        // CrateBehaviour calls this callback through Crate when the chest animator
                        // exits its TrunkOpening state, which starts the first reveal.
                        _trunkObject.GetComponent<Crate>().Setup(FinishCrateOpen);
                        _trunkObject.transform.position = _trunkIcon.transform.position;
                        // The static icon is hidden while the chest object stands in its place.
                        // Update checks _trunkObject to choose between the animation path and the
                        // sprite path.
                        _trunkIcon.gameObject.SetActive(false);
                    }
                }
            }
        }

        // fill out list of the character/costumes added to the player's collection
        foreach (CrateItemDataBase crateItem in items)
        {
            // Items that are neither a character nor a costume are not queued and get no extra
            // reveal.
            CharacterCrateItemData charItem = crateItem as CharacterCrateItemData;
            CostumeCrateItemData costItem = crateItem as CostumeCrateItemData;
            if (charItem != null)
            {
                _newlyAddedCharacters.Enqueue(charItem.characterData);
            }
            else if (costItem != null)
            {
                _newlyAddedCostumes.Enqueue(costItem.costumeData);
            }
        }

        // The tap area stays hidden until the crate opens, so the only input before that is the
        // crowbar.
        _tapArea.gameObject.SetActive(false);
        // Pointer down and up on the crowbar start and end the drag that Update follows.
        EventTrigger.Entry MouseDown = new EventTrigger.Entry();
        MouseDown.eventID = EventTriggerType.PointerDown;
        MouseDown.callback.AddListener((data) => { OnPointerDown((PointerEventData)data); });
        _crowBarEventTrigger.triggers.Add(MouseDown);

        EventTrigger.Entry MouseUp = new EventTrigger.Entry();
        MouseUp.eventID = EventTriggerType.PointerUp;
        MouseUp.callback.AddListener((data) => { OnPointerUp((PointerEventData)data); });
        _crowBarEventTrigger.triggers.Add(MouseUp);

        // Kept so the crowbar can be snapped back when it goes out of range or is released.
        _initialCrowBarRotation = _crowbar.localRotation.eulerAngles;

        // For example, with 3 items the counter shows "3" before opening. ShowItem then shows one
        // less than this value.
        _itemsRemaining = _rewardItems.Count;
        _remainingText.text = string.Format("{0}", _itemsRemaining);

        OnShow();
        SetupInitialState();

    }

    /// <summary>
    /// The liquor bonus display is shown only for crates that CrateData counts as liquor crates. A
    /// missing display is skipped.
    /// </summary>
    private void UpdateFacebookFriendsLiquorBonusDisplay()
    {
        if(CrateData.IsLaheysLiquorCrate(_crateData))
        {
            if (_liquorBonusDisplay != null)
            {
                _liquorBonusDisplay.gameObject.SetActive(true);
            }
        }
        else
        {
            if (_liquorBonusDisplay != null)
            {
                _liquorBonusDisplay.gameObject.SetActive(false);
            }
        }
    }

    protected virtual void OnShow()
    {
        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.trunkAppears.asset, 1f);
    }

    protected virtual void SetupInitialState()
    {
        _crateCardReveal.PlayInit();
    }

    /// <summary>
    /// Only the crate references are cleared. The queues, flags and _index keep their values.
    /// </summary>
    protected override void OnClosed(DialogBase dialog)
    {
        base.OnClosed(dialog);

        _crateData = null;
        _charInCrate = null;
        _rewardItems = null;
    }

    /// <summary>
    /// Starts the drag and unmirrors the crowbar. It does nothing once the crate is open.
    /// </summary>
    public virtual void OnPointerDown(PointerEventData data)
    {
        if (_isCrateOpen)
        {
            return;
        }

        _crowbar.localScale = Vector3.one;
        _isCrateOpening = true;
        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.crowBarPull.asset, 1f);
    }

    protected virtual void Update()
    {
        _helperTimer -= Time.deltaTime;

        if (!_isCrateOpen && _isCrateOpening)
        {
            _crowbar.localScale = Vector3.one;

            Vector3 position = Vector3.zero;
            // Only the first touch is read, and with no touch the position stays at zero. x is
            // then forced to the screen width, so only the touch's vertical coordinate changes
            // where the crowbar points.
            if(Input.touchCount > 0)
            {
                position = Input.GetTouch(0).position;
            }
            position.x = Screen.width;
            _crowbar.LookAt(Camera.main.ScreenToWorldPoint(position), Vector3.forward);

            // If the angle lands above 180 or below 360 minus the starting z, the crowbar snaps
            // back to its starting rotation and is mirrored. For example, with a starting z of 30,
            // any z above 180 or below 330 is reset.
            if (_crowbar.localRotation.eulerAngles.z > 180 || _crowbar.localRotation.eulerAngles.z < 360 - _initialCrowBarRotation.z)
            {
                _crowbar.localRotation = Quaternion.Euler(_initialCrowBarRotation);
                _crowbar.localScale = new Vector3(-1f, 1f, 1f);
            }

            // The crate opens when z is between 90 and 180 inclusive, or when the back button has
            // forced it. The two flags are swapped first, so this runs only once.
            if ((_crowbar.localRotation.eulerAngles.z >= 90 && _crowbar.localRotation.eulerAngles.z <= 180) || _backButtonOpenCrate)
            {
                _isCrateOpening = false;
                _isCrateOpen = true;

                // With a chest object, the reveal starts when its Opening animation exits. With an
                // icon, the sprite swaps and FinishCrateOpen is called below in the same frame.
                if (_trunkObject != null)
                {
                    _trunkObject.GetComponent<Animator>().SetTrigger("Opening");
                }
                else if (_getOpenCrateIcon != null)
                {
                    _trunkIcon.sprite = _getOpenCrateIcon();
                }
                else
                {
                    _trunkIcon.sprite = DataManager.instance.coreConfigurationData.GetChestIconForType(_crateData.chestArt, false);
                }

                _tapArea.gameObject.SetActive(true);
                _crowbar.gameObject.SetActive(false);
                if (_isHelperShowing)
                {
                    _helper.SetTrigger("Hide");
                }
                _remaining.SetActive(true);
                AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.trunkPop.asset, 1f);

                // Taps stay ignored until ShowItem makes the area interactable again.
                _tapArea.interactable = false;

                if (_trunkObject == null)
                {
                    FinishCrateOpen();
                }
            }
        }
        else if (!_isCrateOpen && !_isCrateOpening && _helperTimer < 0f && !_isHelperShowing)
        {
            _isHelperShowing = true;
            _helper.SetTrigger("Show");
        }

        base.Update();
    }

    /// <summary>
    /// Before the crate is open this simulates a completed drag, and after it opens it acts as a
    /// tap.
    /// </summary>
    protected override void HandleBackButtonPressed()
    {
        if(!_readyForBackButton)
        {
            return;
        }

        if(!_isCrateOpen)
        {
            _isCrateOpening = true;
            _backButtonOpenCrate = true;
        }
        else
        {
            HandleButtonTapped();
        }
    }

    private void FinishCrateOpen()
    {
        StartCoroutine(ShowItem());
    }

    /// <summary>
    /// Letting go before the opening angle puts the crowbar back, mirrored, at its starting
    /// rotation.
    /// </summary>
    public virtual void OnPointerUp(PointerEventData data)
    {
        if (_isCrateOpening)
        {
            _isCrateOpening = false;
            _crowbar.localScale = new Vector3(-1f, 1f, 1f);
            _crowbar.localRotation = Quaternion.Euler(_initialCrowBarRotation);
        }
    }

    protected virtual IEnumerator ShowItem()
    {
        // This shows the count left after the current item. With 3 items the reveals show 2, 1 and
        // 0.
        _remainingText.text = string.Format("{0}", _itemsRemaining - 1);

        _isAnimationPlaying = true;
        // An out-of-range index renders nothing, but the tap area is still enabled below.
        if (null != _rewardItems && _index < _rewardItems.Count)
        {
            var reward = _rewardItems[_index];
            _rewardListForMentor.Add(reward);
            if (null != reward)
            {
                // Passes the full list, the reward and the next index (_index + 1), together with
                // whether this is a liquor crate.
                _crateCardReveal.Render(reward, CrateData.GetRemainingDuplicateCount(_rewardItems, reward, _index + 1), CrateData.IsLaheysLiquorCrate(_crateData));
                _crateCardReveal.PlayReveal();

                var isCardItem = reward is CardCrateItemData;
                var isCurrencyPile = reward is CashCrateItemData || reward is LiquorsCrateItemData || reward is HashCoinsCrateItemData;
                // Items that are neither cards nor cash, liquor or hash coin piles get the fancy
                // sound. Cards and currency piles get the plain one.
                var isCardOrCurrencyPileItem = !isCardItem && !isCurrencyPile;
                var crateItemSfx = isCardOrCurrencyPileItem ? DataManager.instance.audioConfigurationData.fancyCardPresent.asset : DataManager.instance.audioConfigurationData.cardPresent.asset;

                AudioController.instance.PlayOneShot(crateItemSfx, 1f);
            }
        }
            
        _tapArea.interactable = true;

         _readyForBackButton = true;

        // Nothing is awaited, so the coroutine finishes on its first step.
        yield break;
    }

    /// <summary>
    /// A tap during an animation only skips it. Otherwise it advances to the next item, or closes
    /// after the last one.
    /// </summary>
    public virtual void HandleButtonTapped()
    {
        if(!_isCrateOpen)
        {
            return;
        }

        if (_isAnimationPlaying)
        {
            SkipToEndOfAnimation();
            if(_itemsRemaining == 1)
            {
                _crateContinueButton.SetActive(true);
            }
            return;
        }

        // With 3 items, taps move _index from 0 to 1 and then 1 to 2. At index 2, which is Count
        // minus 1, the next tap runs CloseSequence.
        _itemsRemaining--;
        if (_index < _rewardItems.Count - 1)
        {
            _index++;
            _tapArea.interactable = false;

            // Resets the reveal with PlayInit before the next item is rendered.
            SetupInitialState();

            StartCoroutine(ShowItem());
        }
        else
        {
            CloseSequence();
        }
    }

    protected void SkipToEndOfAnimation()
    {
        _isAnimationPlaying = false;
        _crateCardReveal.PlayFinish();
    }

    /// <summary>
    /// Called both by the card reveal's completion event and by CrateDialogBehaviour on the
    /// dialog's animator.
    /// </summary>
    public virtual void HandleAnimationComplete()
    {
        _isAnimationPlaying = false;
        if(_itemsRemaining == 1)
        {
            _crateContinueButton.SetActive(true);
        }
    }

    protected virtual void CloseSequence()
    {
        // The reveal chain is only started here. Its later steps run through callbacks, while the
        // crate close, save, event and Close below happen right away.
        if (_newlyAddedCharacters.Count > 0 || _newlyAddedCostumes.Count > 0)
        {
            HandleRemainingRewardReveal();
        }

        UserData.current.CloseCrate(_crateData.crateType);

        Debug.Log("Forcing remote save after crate opening.");
        GenericStore.instance.SaveAsync(null, StoreServiceType.Remote);

        // Reports the source, crate type, crate name, cash reward and the rewards that were
        // revealed.
        Mentor.Instance.SendEvent(new TrunkOpenedEvent(_sourceForMentor, _subSourceForMentor, _crateData.crateType.ToString(), _crateData.name, _cashRewardForMentor, _rewardListForMentor));

        Close();
    }

    /// <summary>
    /// Each reveal's callback is this method, so it drains every character first and then every
    /// costume. The chain stops when both queues are empty.
    /// </summary>
    protected virtual void HandleRemainingRewardReveal()
    {
        if (_newlyAddedCharacters.Count > 0)
        {
            CharacterData charData = _newlyAddedCharacters.Dequeue();
            ScreenManager.instance.StartCharacterRevealSequence(charData, new Action(HandleRemainingRewardReveal), true);
        }
        else if (_newlyAddedCostumes.Count > 0)
        {
            // Show the costume reveal after we're done with all the characters
            CostumeData costumeData = _newlyAddedCostumes.Dequeue();
            ScreenManager.instance.StartCostumeReveal(costumeData, new Action(HandleRemainingRewardReveal));
        }
    }
}
