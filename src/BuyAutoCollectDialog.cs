/*
 * Shows a purchase dialog for a business's auto-collect feature and switches its one action button
 * between buying, opening the character upgrade screen and opening the store's trunk list. Show
 * reads the season's active business data, fills cost and requirement texts, subscribes to cash
 * changes and calls UpdateState. UpdateState picks which option object is visible and stores the
 * matching handler in _onClickAction, which HandleActionButtonPressed later runs; each handler
 * closes the dialog. OnClosed destroys the per-dialog grayscale material and unsubscribes from
 * cash changes, so each Show is expected to be paired with a close.
 */
using System;
using SoltaVex;
using UnityEngine;
using UnityEngine.UI;

public class BuyAutoCollectDialog : DialogBase, IDuplicatable, IConfirmPurchaseDialog
{
    [SerializeField] private Material _grayscaleMaterial;
    [SerializeField] private Image _businessIcon;
    [SerializeField] private TMPro.TextMeshProUGUI _requirementText;
    [SerializeField] private Button _buyButton;
    [SerializeField] private TMPro.TextMeshProUGUI _buyButtonText;
    [SerializeField] private GameObject _checkBox;
    [SerializeField] private GameObject _lockIcon;
    [SerializeField] private GameObject _buyAutoCollectObject;
    [SerializeField] private GameObject _buyCardsObject;
    [SerializeField] private TMPro.TextMeshProUGUI _buyCardsText;
    [SerializeField] private GameObject _upgradeObject;
    [SerializeField] private TMPro.TextMeshProUGUI _upgradeText;
    [SerializeField] private GameObject _unlockObject;
    [SerializeField] private TMPro.TextMeshProUGUI _unlockText;
    [SerializeField] private GameObject _lockedObject;
    [SerializeField] private TMPro.TextMeshProUGUI _lockedText;
    /// <summary>
    /// Per-dialog copy of _grayscaleMaterial made in Show, so setting its grayscale amount leaves
    /// the shared asset untouched; destroyed in OnClosed.
    /// </summary>
    private Material _grayscaleInstance;
    private Business _business;
    private ActiveBusinessData _activeBusinessData;
    /// <summary>
    /// Handler chosen by UpdateState for the action button; null until UpdateState assigns one,
    /// which is why HandleActionButtonPressed checks it.
    /// </summary>
    private Action _onClickAction;

    [SerializeField]
    private float _storeScrollDelay = 0.5f;

    public Button buyButton
    {
        get { return _buyButton; }
    }

    public GameObject buyButtonObject
    {
        get { return _buyButton.gameObject; }
    }

    public GameObject upgradeObject
    {
        get { return _upgradeObject; }
    }

    public Business business
    {
        get { return _business; }
    }

    public void Show(Business business)
    {
        // A fresh copy is made on each Show and released in OnClosed.
        _grayscaleInstance = Instantiate(_grayscaleMaterial);

        // Keeps the visible option in step with the player's cash while the dialog is open;
        // removed again in OnClosed.
        UserData.current.onCashChanged += HandleCashChanged;

        _business = business;
        _activeBusinessData = SeasonService.instance.currentSeasonData.GetActiveBusinessData(_business.businessData);
        // Evaluated once here for the label; UpdateState evaluates the cost again on every cash
        // change to compare it with current cash.
        var cost = _activeBusinessData.autoCollectCost.Evaluate();
        _buyButtonText.text = FormattingUtilities.GetFormattedNumber(cost);
        // The locked state shows the same price text as the buy button.
        _lockedText.text = _buyButtonText.text;

        // With a required character, the icon shows that character's prefab and the requirement
        // names the character level; otherwise the business's own sprite and required business
        // level are used.
        if (_activeBusinessData.requiredCharacter != null)
        {
            CostumeDisplay.AddAndScalePrefabToTransform(_activeBusinessData.requiredCharacter.largePrefab, _businessIcon.transform);
            _requirementText.text = string.Format("Req: {0} lvl {1}", _activeBusinessData.requiredCharacter.displayName, _activeBusinessData.requiredCharacterLevel);
        }
        else
        {
            _businessIcon.sprite = _business.businessData.iconSprite;
            _requirementText.text = string.Format("Req: {0} lvl {1}", _activeBusinessData.businessData.displayName, _activeBusinessData.requiredBusinessLevel);
        }
        _buyCardsText.text = DataManager.instance.uiLocalizationSettings.buyCards.GetLocalized();
        _upgradeText.text = DataManager.instance.uiLocalizationSettings.upgrade.GetLocalized();
        _unlockText.text = DataManager.instance.uiLocalizationSettings.buyTrunks.GetLocalized();

        UpdateState();
    }

    private void HandleCashChanged(UserData user, double value)
    {
        UpdateState();
    }

    private void UpdateState()
    {
        _buyCardsObject.SetActive(false);
        // For example, with cash 900 and a cost of 1000 hasMoney is false, and the branch taken
        // then depends on doesMeetAutoCollectRequirements.
        var hasMoney = UserData.current.cash >= _activeBusinessData.autoCollectCost.Evaluate();
        var canAfford = false;
        var needsUnlock = false;
        var needsUpgrade = false;
        var isLocked = false;

        // Requirements met and enough cash: the buy option is shown and the icon uses its normal
        // material.
        if (_activeBusinessData.doesMeetAutoCollectRequirements && hasMoney)
        {
            _onClickAction = PurchaseAutoCollect;
            canAfford = true;
            _checkBox.SetActive(true);
            _lockIcon.SetActive(false);
            _businessIcon.material = null;
            // Wraps the current label text in an opaque black TextMeshPro color tag; the text is
            // read back from the label on each call.
            _requirementText.text = string.Format("<#000000FF>{0}", _requirementText.text);
        }
        else if (!_activeBusinessData.doesMeetAutoCollectRequirements)
        {
            var requiredCharacter = _activeBusinessData.requiredCharacter;
            // With no required character isUnlocked is false and no inner branch matches, so every
            // flag stays false and the handler keeps its earlier value.
            var isUnlocked = requiredCharacter != null && UserData.current.IsUnlocked(UpgradeableType.Character, requiredCharacter);
            // int.MaxValue for a locked character makes hasEnoughCards false for any card count.
            var requiredCards = isUnlocked ? UserData.current.GetUpgradeableFromData<Character>(UpgradeableType.Character, requiredCharacter).GetUpgradeCosts().cards : int.MaxValue;
            var hasEnoughCards = requiredCharacter != null && UserData.current.cards.GetCardAmount(requiredCharacter.GetLegacyCardType()) >= requiredCards;
            // Both unlocked cases lead to the upgrade screen, whether or not the cards suffice.
            if (isUnlocked && !hasEnoughCards)
            {
                _onClickAction = GoToCharacterUpgradeScreen;
                needsUpgrade = true;
            }
            else if (isUnlocked && hasEnoughCards)
            {
                _onClickAction = GoToCharacterUpgradeScreen;
                needsUpgrade = true;
            }
            else if (!isUnlocked && requiredCharacter != null)
            {
                _onClickAction = GoToStoreTrunkSection;
                needsUnlock = true;
            }
            // Requirements not met: the icon is fully grayed through the material's
            // _GrayscaleAmount property and shown with a lock.
            _businessIcon.material = _grayscaleInstance;
            _businessIcon.material.SetFloat("_GrayscaleAmount", 1.0f);
            _checkBox.SetActive(false);
            _lockIcon.SetActive(true);
            // Dark red color tag marks an unmet requirement.
            _requirementText.text = string.Format("<#900000FF>{0}", _requirementText.text);
        }
        else if (!hasMoney)
        {
            _requirementText.text = string.Format("<#000000FF>{0}", _requirementText.text);
            isLocked = true;
            _checkBox.SetActive(true);
            _lockIcon.SetActive(false);
            _businessIcon.material = null;
        }

        // At most one of these objects is turned on per call, since each flag is set only in its
        // own exclusive branch.
        _buyAutoCollectObject.SetActive(canAfford);
        _upgradeObject.SetActive(needsUpgrade);
        _unlockObject.SetActive(needsUnlock);
        _lockedObject.SetActive(isLocked);
    }

    protected override void OnClosed(DialogBase dialog)
    {
        // The icon's material is cleared along with the destroyed copy so the Image holds no
        // destroyed material.
        if (_grayscaleInstance != null)
        {
            Destroy(_grayscaleInstance);
            _businessIcon.material = null;
        }

        _activeBusinessData = null;
        _business = null;
        // Unsubscribed before base.OnClosed raises onClosed to listeners.
        UserData.current.onCashChanged -= HandleCashChanged;
        base.OnClosed(dialog);
    }

    public void HandleActionButtonPressed()
    {
        if (_onClickAction != null)
        {
            _onClickAction();
        }
    }

    public bool IsReadyToDuplicate()
    {
        // Ready once the layer 0 animation state has played through at least once (normalizedTime
        // 1 or more); the Animator is looked up on each call.
        return GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1;
    }

    public GameObject CreateVisualDuplicate()
    {
        // The duplicate is a copy of the buy button's object only, not of the whole dialog.
        GameObject duplicate = (GameObject)Instantiate(buyButton.gameObject);
        return duplicate;
    }

    public object data
    {
        // Null when no business is shown, such as after OnClosed.
        get { return _business != null ? _business.businessData : null; }
    }

    public bool CompareData(object data)
    {
        // True only when the argument is a BusinessData equal by == to the shown business's data;
        // any other type, null, or no shown business gives false.
        BusinessData businessData = data as BusinessData;
        if (businessData != null)
        {
            return (_business != null) && (_business.businessData == businessData);
        }

        return false;
    }

    private void PurchaseAutoCollect()
    {
        Singleton<AudioController>.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset);
        // Purchase happens before Close, while _business is still set.
        _business.PurchaseAutoCollect();
        Close();
    }

    private void GoToStoreCardsSection()
    {
        ScreenManager.instance.ShowScreen(ScreenID.Store);
        ScreenManager.instance.storeScreen.ScrollToCharacterCardList(_storeScrollDelay);
        Close();
    }

    private void GoToStoreTrunkSection()
    {
        ScreenManager.instance.ShowScreen(ScreenID.Store);
        ScreenManager.instance.storeScreen.ScrollToTrunkList(_storeScrollDelay, CrateType.StoreLegendary);
        Close();
    }

    private void GoToCharacterUpgradeScreen()
    {
        ScreenManager.instance.ShowScreen(ScreenID.Character);
        // Scrolls to the character the auto-collect requirement names.
        ScreenManager.instance.characterScreen.ScrollToCharacter(_activeBusinessData.requiredCharacter, _storeScrollDelay);
        Close();
    }

    protected override void HandleBackButtonPressed()
    {
        // Escape is ignored until the opening animation has finished.
        if (IsReadyToDuplicate() == false)
            return;

        HandleCloseButtonPress();
    }
}
