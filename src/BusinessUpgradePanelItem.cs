/*
 * Drives one business card in the upgrade list: name, level, payout stats, renovate buttons, an
 * affordability badge, character portraits and a preview image of the business. Setup wires
 * upgrade, card and liquor events to Refresh and creates the portraits. OnScreenEnter builds the
 * preview on first entry through SetupBusinessImage, and on later entries brings it up to date
 * through UpdateBusinessImage. The preview is either a flat prefab chosen per level, or a single
 * animated prefab whose Animator is set to the level and then disabled to freeze the pose.
 * Unpurchased businesses are shown as black silhouettes at level 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BusinessUpgradePanelItem : MonoBehaviour, IDuplicatable
{
    /// <summary>
    /// True when the business data has no flat prefabs, so the one animated prefab is posed per
    /// level through its Animator instead of being swapped.
    /// </summary>
    bool _useAnimatedPrefabAsFlatPrefab = false;
    [SerializeField] Transform _businessIcon;
    Animator _businessAnimator;
    [SerializeField] GameObject _spinner;
    [SerializeField] Image _smallBusinessIcon;
    [SerializeField] TextMeshProUGUI _titleText;
    [SerializeField] TextMeshProUGUI _businessUpgradeLevel;
    [SerializeField] TextMeshProUGUI _allUpgradesCompleteText;
    [SerializeField] TextMeshProUGUI _payoutPerSecText;
    [SerializeField] TextMeshProUGUI _payoutText;
    [SerializeField] TextMeshProUGUI _durationText;
    [SerializeField] Button _viewAllStatsButton;
    [SerializeField] Image _notification;
    [SerializeField] Transform _cardContainer;
    [SerializeField] GameObject _cardItemPrefab;

    [SerializeField] RenovateButton _renovateButtons;

    [SerializeField] GameObject _unavailableButton;
    [SerializeField] TextMeshProUGUI _unavailableText;

    Action<Business> _upgradePurchaseCallback;
    Business _business;

    private bool _businessImageSetup;
    private GameObject _businessDisplay;
    
    private List<AssociatedCharacterItem> _characters;
    /// <summary>
    /// The flat prefab the current display was cloned from; it is compared with the prefab for the
    /// current level to decide whether to rebuild.
    /// </summary>
    private GameObject _instantiatedFromPrefab;
    /// <summary>
    /// Last level shown by the animated prefab; a different level in UpdateBusinessImage takes the
    /// hide-and-fade path instead of a plain refresh.
    /// </summary>
    private int _cachedBusinessLevel;

    private int _hashLevel = Animator.StringToHash("Level");
    private int _hashIsUpgrade = Animator.StringToHash("IsUpgrade");

    public RenovateButton renovateButtons
    {
        get { return _renovateButtons; }
    }

    public Business business
    {
        get { return _business; }
    }

    /// <summary>
    /// Call once per instance: each call subscribes the three handlers again and adds another set
    /// of portraits to the card container.
    /// </summary>
    public void Setup(Business businessItem, Action<Business> upgradePurchaseCallback)
    {
        _businessImageSetup = false;
        _characters = new List<AssociatedCharacterItem>();
        _business = businessItem;
        _upgradePurchaseCallback = upgradePurchaseCallback;
        _renovateButtons.Setup(businessItem, upgradePurchaseCallback);
        _smallBusinessIcon.sprite = _business.businessData.smallIconSprite;
        _titleText.text = _business.businessData.displayName;

        _business.onUpgraded += HandleBusinessCardUpgraded;
        UserData.current.cards.onCardsChanged += HandleCardsChanged;
        UserData.current.onLiquorsChanged += HandleCurrencyChanged;

        foreach (var character in _business.businessData.associatedCharacters)
        {
            var cardItem = Instantiate(_cardItemPrefab);
            cardItem.transform.SetParent(_cardContainer, false);
            var associatedCharacterItem = cardItem.GetComponent<AssociatedCharacterItem>();
            associatedCharacterItem.Setup(character);
            _characters.Add(associatedCharacterItem);
        }

        UpdateText();
        Refresh();
        _cachedBusinessLevel = _business.GetUpgradeLevel();
    }

    public void OnScreenEnter()
    {
        // The preview is built on the first screen entry rather than in Setup; later entries only
        // update it.
        if (!_businessImageSetup)
        {
            StartCoroutine(SetupBusinessImage(_business));
        }
        else
        {
            StartCoroutine(UpdateBusinessImage());	
        }

        foreach (var characterItem in _characters)
        {
            characterItem.OnScreenEnter();
        }
        UpdateText();
        Refresh();
    }

	/// <summary>
	/// Needs a CanvasGroup already on the target. Each frame t grows by deltaTime/time and is
	/// clamped at 1. With time 0.4 at 60 fps it rises about 0.042 per frame and ends after roughly
	/// 24 frames. The body runs at least once, and the callback fires only after alpha reaches the
	/// end value.
	/// </summary>
	IEnumerator TransitionAlpha(GameObject targetObject, double startAlpha, double endAlpha, float time, Action onTransitionComplete = null)
	{
		var t = 0.0f;
		var targetCanvasGroup = targetObject.GetComponent<CanvasGroup>();
		do
		{
			t += Time.deltaTime / time;
			t = Mathf.Min(1.0f, t);
			targetCanvasGroup.alpha = Mathf.Lerp((float)startAlpha, (float)endAlpha, t);
			yield return new WaitForEndOfFrame();
		} while (t < 1.0f);
        if (onTransitionComplete != null)
            onTransitionComplete();
	}

    /// <summary>
    /// Builds the preview over several frames while the spinner shows. The display gets an alpha-0
    /// CanvasGroup before it is parented, so it stays invisible while it is posed, frozen and
    /// tinted, and then fades in over 0.4 s.
    /// </summary>
    IEnumerator SetupBusinessImage(Business business)
    {
        if (null != _spinner)
        {
            _spinner.SetActive(true);
        }
        yield return new WaitForEndOfFrame();
        // For unpurchased businesses this 0 picks the prefab and the final offset, while the
        // Animator below receives GetUpgradeLevel directly.
        int businessLevel = _business.purchased ? _business.GetUpgradeLevel() : 0;

        if (business.businessData.hasFlatBusinessPrefabs)
        {
            _useAnimatedPrefabAsFlatPrefab = false;
            GameObject flatBusinessPrefab = business.businessData.GetFlatBusinessPrefab(businessLevel);
            _businessDisplay = Instantiate(flatBusinessPrefab);
            _instantiatedFromPrefab = flatBusinessPrefab;
        }
        else
        {
            _useAnimatedPrefabAsFlatPrefab = true;
            _businessDisplay = Instantiate(business.businessData.businessPrefab);
        }

        yield return new WaitForEndOfFrame();
        _businessDisplay.AddComponent<CanvasGroup>().alpha = 0.0f;
        _businessDisplay.transform.SetParent(_businessIcon, false);
        _businessDisplay.transform.localScale = Vector3.one * business.businessData.renovationScale;
        ApplyRenovationOffset(_business.GetUpgradeLevel());
        _businessAnimator = _businessDisplay.GetComponent<Animator>();

        // When the root has an Animator, it gets the level one frame before DisableAnimators
        // freezes every animator in the display.
        if (_businessAnimator)
        {
            yield return new WaitForEndOfFrame();
            _businessAnimator.SetBool(_hashIsUpgrade, false);
            _businessAnimator.SetInteger(_hashLevel, business.GetUpgradeLevel());
        }
        
        yield return new WaitForEndOfFrame();
        // Turns the preview into a still image: animators stopped, business animation graphics
        // hidden, footprints off and signs turned left.
        DisableAnimators();
        DisableBusinessAnimations();
        SetupSignsToLeftOrientation();
        HideBusinessFootprintImages();

        yield return new WaitForEndOfFrame();
        // White leaves the art untinted; black turns every image under the icon into a silhouette.
        SetBusinessImageColors(business.purchased ? Color.white : Color.black);
        StartCoroutine(TransitionAlpha(_businessDisplay, 0.0, 1.0, 0.4f));

        yield return new WaitForEndOfFrame();
        ApplyRenovationOffset(businessLevel);

        yield return new WaitForEndOfFrame();		
        // Set before the 0.35 s spinner delay, so a screen entry during that delay already takes
        // the update path.
        _businessImageSetup = true;

        yield return new WaitForSeconds(0.35f);
        if (null != _spinner)
        {
            _spinner.SetActive(false);
        }
        
    }
    
    /// <summary>
    /// Public variant for callers that yield on it. An animated prefab is set to the current level,
    /// given one frame to apply it, and frozen again. A flat prefab is rebuilt only when the level
    /// maps to a different prefab. Every path ends with a further 0.5 s wait for the yielding
    /// caller.
    /// </summary>
    public IEnumerator UpdateBusinessImageInScreen()
    {
        int businessLevel = _business.purchased ? _business.GetUpgradeLevel() : 0;

        if (_useAnimatedPrefabAsFlatPrefab)
        {
            yield return new WaitForEndOfFrame();
            _businessAnimator.enabled = true;
            _businessAnimator.SetBool(_hashIsUpgrade, false);
            _businessAnimator.SetInteger(_hashLevel, business.GetUpgradeLevel());
            yield return null;
            DisableAnimators();
        }
        else
        {
            GameObject flatBusinessPrefab = _business.businessData.GetFlatBusinessPrefab(businessLevel);
            if (_instantiatedFromPrefab != flatBusinessPrefab)
            {
                //If the prefab that was instantiated doesn't match the prefab we should be instantiating
                Destroy(_businessDisplay);
                // Destroy is deferred, and the nested build replaces _businessDisplay and
                // _instantiatedFromPrefab before this coroutine continues.
                yield return SetupBusinessImage(_business);
            }
        }

        yield return new WaitForSeconds(0.5f);
    }


    /// <summary>
    /// Takes one of three paths. A flat prefab is rebuilt or simply shown. An animated prefab at a
    /// new level is hidden, re-posed and faded back in under the spinner. An animated prefab at the
    /// same level is re-posed and shown at once. Every path then re-freezes animators, turns signs
    /// left and reapplies the purchase tint.
    /// </summary>
    IEnumerator UpdateBusinessImage()
    {
        int businessLevel = _business.purchased ? _business.GetUpgradeLevel() : 0;

        if (!_useAnimatedPrefabAsFlatPrefab)
        {
            GameObject flatBusinessPrefab = _business.businessData.GetFlatBusinessPrefab(businessLevel);
            if (_instantiatedFromPrefab != flatBusinessPrefab)
            {
                //If the prefab that was instantiated doesn't match the prefab we should be instantiating
                Destroy(_businessDisplay);
                yield return SetupBusinessImage(_business);

            }
            else
            {
                var cg = GetOrAddComponent<CanvasGroup>(_businessDisplay);
                cg.alpha = 1;
                if (_spinner)
                    _spinner.SetActive(false);
            }
        }
        else if (businessLevel != _cachedBusinessLevel)
        {
            // Hidden first so the pose change across the following frames is not seen; caching the
            // level sends the next entry at this level down the plain path.
            GetOrAddComponent<CanvasGroup>(_businessDisplay).alpha = 0.0f;
            _cachedBusinessLevel = businessLevel;

            yield return null;
            RefreshOmniPrefabDisplay();
            yield return null;

            if(_spinner != null)
                _spinner.SetActive(true);

            // The spinner stays up during the 0.4 s fade and is hidden from the completion
            // callback.
            StartCoroutine(TransitionAlpha(_businessDisplay, 0.0, 1.0f, 0.4f, () => {
                if(_spinner != null)
                    _spinner.SetActive(false);
            }));
        }
        else
        {
            yield return null;
            RefreshOmniPrefabDisplay();
            yield return null;
            var cg = GetOrAddComponent<CanvasGroup>(_businessDisplay);
            cg.alpha = 1;
            if (_spinner)
                _spinner.SetActive(false);
        }
        DisableAnimators();
        SetupSignsToLeftOrientation();
        SetBusinessImageColors(_business.purchased ? Color.white : Color.black);

    }

    /// <summary>
    /// Re-enables the root Animator and sets its level, using 0 when unpurchased. Callers wait a
    /// frame and then call DisableAnimators to freeze the new pose.
    /// </summary>
    void RefreshOmniPrefabDisplay()
    {
        _businessAnimator.enabled = true;
        _businessAnimator.SetBool(_hashIsUpgrade, false);
        _businessAnimator.SetInteger(_hashLevel, _business.purchased ? _business.GetUpgradeLevel() : 0);

        DisableBusinessAnimations();
    }

    /// <summary>
    /// Needs a RectTransform on the display root; the per-level offset comes from the business
    /// data.
    /// </summary>
    void ApplyRenovationOffset(int businessLevel)
    {
        var offset = _business.businessData.GetRenovationOffset(businessLevel);
        _businessDisplay.GetComponent<RectTransform>().anchoredPosition = offset;
    }

    void SetupSignsToLeftOrientation()
    {
        var businessSigns =  _businessDisplay.GetComponentsInChildren<BusinessSign>();
        for (int i = 0; i < businessSigns.Length; i++)
        {
            businessSigns[i].SetSign(MapPanelItem.BusinessOrientation.Left);
        }
    }

    void DisableAnimators()
    {
        var animators =  _businessDisplay.GetComponentsInChildren<Animator>();
        foreach (var animator in animators)
        {
            animator.enabled = false;
        }
    }

    void DisableBusinessAnimations()
    {
        var businessAnimations=  _businessDisplay.GetComponentsInChildren<BusinessAnimation>();
        foreach (var businessAnimation in businessAnimations)
        {
            // Besides turnOff, the Image on the same object is disabled, so that graphic
            // disappears from the still preview.
            businessAnimation.turnOff();
            var image = businessAnimation.gameObject.GetComponent<Image>();
            if (image != null)
            {
                image.enabled = false;
            }
        }
    }

    void HideBusinessFootprintImages()
    {
        var footPrintImages = _businessDisplay.GetComponentsInChildren<BusinessFootprintImage>();
        foreach (var footPrintImage in footPrintImages)
        {
            footPrintImage.TurnOff();
        }
    }

    void OnDestroy()
    {
        if (_business == null) return;
        var animationParent = ScreenManager.instance.GetBusinessUpgradePrefab(business.businessData, false);
        if (null != animationParent)
        {
            // Whatever the screen manager returns for this business is unparented here before this
            // card goes away; it is not destroyed.
            animationParent.transform.SetParent(null);
        }

        UserData.current.cards.onCardsChanged -= HandleCardsChanged;
		// These removals mirror the subscriptions made in Setup.
		UserData.current.onLiquorsChanged -= this.HandleCurrencyChanged;

        if (_business != null)
        {
            _business.onUpgraded -= HandleBusinessCardUpgraded;
        }
        _upgradePurchaseCallback = null;
        _business = null;
        _characters.Clear();
    }

    public void HandleAllStatsPressed()
    {
        ScreenManager.instance.ShowDialogAsync<BonusListingDialog>("BonusListingDialog", true, false, dialog =>
        {
            dialog.Setup(_business);
        });
    }

    void HandleCardsChanged()
    {
        Refresh();
    }

    void HandleBusinessCardUpgraded(IUpgradeable upgradeable)
    {
        Refresh();
    }

    void HandleCurrencyChanged(UserData user, double value)
    {
        Refresh();
    }

    /// <summary>
    /// Stats use the business data at the current level with the business's multipliers. Payout per
    /// second is payout divided by duration, or the raw payout when duration is 0; for example, 120
    /// over 4 s gives 30. It is shown only for built businesses with auto collect and reads not
    /// applicable otherwise.
    /// </summary>
    public void UpdateText()
    {
        if (_business.purchased)
        {
            _businessUpgradeLevel.text = string.Format("Lvl {0}", _business.GetUpgradeLevel());

            var payout = _business.businessData.GetPayout(_business.level, _business.payoutMultiplier);
            var duration = _business.businessData.GetTimerDuration(_business.level, _business.timerReductionMultiplier);
            var spsRate = duration > 0 ? payout / duration : payout;
            if (_business.isBuilt && _business.hasAutoCollect)
            {
                _payoutPerSecText.text = FormattingUtilities.GetFormattedNumber(spsRate, true, true, 2);
            }
            else
            {
                _payoutPerSecText.text = DataManager.instance.uiLocalizationSettings.notApplicable.GetLocalized();
            }
            
            // A minute or more uses the friendly time format; shorter durations show two decimals,
            // so 12.5 becomes "12.50s".
            if (duration >= 60)
            {
                _durationText.text = FormattingUtilities.GetFormattedFriendlyTime(TimeSpan.FromSeconds(duration));
            }
            else
            {
                _durationText.text = duration.ToString("0.00") + "s";
            }
            _payoutText.text = FormattingUtilities.GetFormattedNumber(payout, true, true, 2);
        }
        else
        {
            _businessUpgradeLevel.text = string.Empty;
            _payoutPerSecText.text = DataManager.instance.uiLocalizationSettings.notApplicable.GetLocalized();
            _durationText.text = DataManager.instance.uiLocalizationSettings.notApplicable.GetLocalized();
            _payoutText.text = DataManager.instance.uiLocalizationSettings.notApplicable.GetLocalized();
        }
    }

    void Refresh()
    {
        // Does nothing before Setup or while the card is inactive in the hierarchy, so events
        // received while hidden are skipped; OnScreenEnter calls Refresh again to catch up.
        if (_business == null || !gameObject.activeInHierarchy) return;

        _viewAllStatsButton.gameObject.SetActive(_business.purchased);
        _renovateButtons.Refresh();

        var costs = _business.GetUpgradeCosts();
        // A null cost list means no further upgrade: the badge is hidden and the all-complete text
        // is shown. Otherwise the badge appears only when the player can afford the upgrade and
        // the business is built.
        if (costs != null)
        {
            bool canAfford = UserData.current.CanAffordUpgrade(_business);
            _notification.gameObject.SetActive(canAfford && _business.isBuilt);
            _allUpgradesCompleteText.gameObject.SetActive(false);
        }
        else
        {
            _notification.gameObject.SetActive(false);
            _allUpgradesCompleteText.gameObject.SetActive(true);
        }
        
        _renovateButtons.gameObject.SetActive(business.purchased);
        _unavailableButton.SetActive(!business.purchased);

        if (!business.purchased)
        {
            _unavailableText.text = UILocalizationSettings.main.availableSoon;
            SetBusinessImageColors(Color.black);
        }
        else
        {
            SetBusinessImageColors(Color.white);
        }
    }

    public void HideAllStatsButton()
    {
        _viewAllStatsButton.gameObject.SetActive(false);
    }

    public bool IsReadyToDuplicate()
    {
        return true;
    }

    /// <summary>
    /// Clones the whole card and removes this component from the copy, leaving only its visuals;
    /// Unity removes the component at the end of the frame.
    /// </summary>
    public GameObject CreateVisualDuplicate()
    {
        var duplicate = Instantiate(gameObject);
        var business = duplicate.GetComponent<BusinessUpgradePanelItem>();
        Destroy(business);
        return duplicate;
    }

    void SetBusinessImageColors(Color color)
    {
        // This lookup skips inactive children, so only active images under the icon are tinted.
        var images = _businessIcon.GetComponentsInChildren<Image>();
        foreach (var image in images)
        {
            image.color = color;
        }
    }

    T GetOrAddComponent<T>(GameObject go) where T: Component
    {
        T component = go.GetComponent<T>();
        if (component == null)
        {
            component = go.AddComponent<T>();
        }
        return component;
    }

}
