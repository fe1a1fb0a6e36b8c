using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex;
using SoltaVex.Services.AssetManagement;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Host of the map scene's screens and dialogs. One screen is current at a time; the map stays
/// active underneath the others. Dialogs are loaded by name from the dialog configuration, placed
/// in the dialog container and tracked until they close; only the top dialog takes the back button.
/// </summary>
public class ScreenManager : MonoBehaviour
{
    private static ScreenManager _instance;

    /// <summary>
    /// The ScreenManager of the loaded scene, found on first use.
    /// </summary>
    public static ScreenManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<ScreenManager>();
            }
            return _instance;
        }
    }

    #region Inspector Data
    [Header("Screens")]
    [SerializeField]
    private MapScreen _mapScreen;
    [SerializeField]
    private BusinessUpgradeScreen _businessUpgradeScreen;
    [SerializeField]
    private CharacterScreen _characterScreen;
    [SerializeField]
    private StoreScreen _storeScreen;
    [SerializeField]
    private SwagScreen _swagScreen;

    [Header("Containers")]
    [SerializeField]
    private RectTransform _dialogContainer;
    [SerializeField]
    private RectTransform _effectsContainer;

    [Header("Overlay")]
    [SerializeField]
    private Image _overlay;
    [SerializeField]
    private GameObject _tapBlocker;
    #endregion

    /// <summary>
    /// Raised after a screen change with the previous and the new screen.
    /// </summary>
    public event Action<ScreenID, ScreenID> onScreenTransitionFinished;

    private ScreenID _currentScreenID = ScreenID.None;
    private bool _isInitialized;
    private int _loadingAsyncDialogCount;

    /// <summary>
    /// Open dialogs in the order they were shown; the last one is on top.
    /// </summary>
    private readonly List<DialogBase> _openDialogs = new List<DialogBase>();
    private readonly Dictionary<DialogBase, string> _dialogNames = new Dictionary<DialogBase, string>();
    private readonly List<KeyValuePair<Func<DialogBase, bool>, Action<DialogBase>>> _dialogWaiters = new List<KeyValuePair<Func<DialogBase, bool>, Action<DialogBase>>>();
    private readonly Dictionary<BusinessData, GameObject> _businessUpgradePrefabs = new Dictionary<BusinessData, GameObject>();

    #region Properties
    public MapScreen mapScreen { get { return _mapScreen; } }
    public BusinessUpgradeScreen businessUpgradeScreen { get { return _businessUpgradeScreen; } }
    public CharacterScreen characterScreen { get { return _characterScreen; } }
    public StoreScreen storeScreen { get { return _storeScreen; } }
    public SwagScreen swagScreen { get { return _swagScreen; } }

    public RectTransform dialogContainer { get { return _dialogContainer; } }
    public RectTransform effectsContainer { get { return _effectsContainer; } }

    public ScreenID currentScreenID { get { return _currentScreenID; } }
    public bool isInitialized { get { return _isInitialized; } }

    /// <summary>
    /// True while a dialog asked for by ShowDialogAsync is still loading.
    /// </summary>
    public bool isLoadingAsyncDialog { get { return _loadingAsyncDialogCount > 0; } }

    public bool isDialogOpen
    {
        get
        {
            PruneDestroyedDialogs();
            return _openDialogs.Count > 0;
        }
    }

    /// <summary>
    /// Set while the map reveals a new or upgraded character.
    /// </summary>
    public bool inCharacterRevealSequence { get; set; }

    /// <summary>
    /// Set while the map sparkles the businesses a character boosts.
    /// </summary>
    public bool inBusinessSparkleSequence { get; set; }

    /// <summary>
    /// While set, screens entering keep the top and bottom HUD hidden on the map.
    /// </summary>
    public bool hideHudOnMap { get; set; }

    /// <summary>
    /// While set, closing the last dialog leaves the overlay up.
    /// </summary>
    public bool keepOverlayActive { get; set; }

    /// <summary>
    /// A character reveal is running one of the character's plot points.
    /// </summary>
    public bool inCharacterPlotPoint
    {
        get { return inCharacterRevealSequence && PlotPointDialog.activePlotPointCount > 0; }
    }

    public bool inOffSeasonDialog
    {
        get { return _mapScreen != null && _mapScreen.inOffSeasonDialog; }
    }

    public bool inNewCharacterPresentation
    {
        get { return ItemPresentationController.instance != null && ItemPresentationController.instance.isPresenting; }
    }
    #endregion

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }

        // Dialogs and effects live under these containers, which are always shown.
        if (_dialogContainer != null && !_dialogContainer.gameObject.activeSelf)
        {
            _dialogContainer.gameObject.SetActive(true);
        }
        if (_effectsContainer != null && !_effectsContainer.gameObject.activeSelf)
        {
            _effectsContainer.gameObject.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Called once the user is loaded: every screen is initialized and the map is shown.
    /// </summary>
    public void Initialize()
    {
        if (_mapScreen != null)
        {
            _mapScreen.gameObject.SetActive(true);
        }

        foreach (ScreenBase screen in GetScreens())
        {
            if (screen == null)
            {
                continue;
            }

            screen.gameObject.SetActive(true);
            screen.Initialize();
            if (screen != _mapScreen)
            {
                screen.gameObject.SetActive(GetScreen(_currentScreenID) == screen);
            }
        }

        _isInitialized = true;

        if (_currentScreenID != ScreenID.Map)
        {
            ShowScreen(ScreenID.Map);
        }
    }

    #region Screens
    /// <summary>
    /// Leaves the current screen and enters the given one. The map stays active under the others
    /// (it only loses interaction); other screens are active only while current. None closes all.
    /// </summary>
    public void ShowScreen(ScreenID screenID)
    {
        ScreenID previousScreenID = _currentScreenID;
        if (screenID == previousScreenID)
        {
            return;
        }

        ScreenBase previousScreen = GetScreen(previousScreenID);
        ScreenBase nextScreen = GetScreen(screenID);

        if (previousScreen != null)
        {
            previousScreen.OnScreenExit();
            if (previousScreen != _mapScreen)
            {
                previousScreen.gameObject.SetActive(false);
            }
        }

        if (_mapScreen != null)
        {
            // Under another screen the map stays active (its panels keep running) but stops
            // updating, so the back button is handled by the current screen alone.
            _mapScreen.enabled = screenID == ScreenID.Map;
            if (screenID == ScreenID.None)
            {
                _mapScreen.gameObject.SetActive(false);
            }
        }

        _currentScreenID = screenID;

        if (nextScreen != null)
        {
            nextScreen.gameObject.SetActive(true);
            nextScreen.OnScreenEnter();
        }

        if (HudManager.instance != null)
        {
            HudManager.instance.HandleScreenChanged(screenID, previousScreenID);
        }

        if (onScreenTransitionFinished != null)
        {
            onScreenTransitionFinished(previousScreenID, screenID);
        }
    }

    private ScreenBase GetScreen(ScreenID screenID)
    {
        switch (screenID)
        {
            case ScreenID.Map:
                return _mapScreen;
            case ScreenID.BusinessUpgrade:
                return _businessUpgradeScreen;
            case ScreenID.Character:
                return _characterScreen;
            case ScreenID.Store:
                return _storeScreen;
            case ScreenID.Swag:
                return _swagScreen;
            default:
                return null;
        }
    }

    private IEnumerable<ScreenBase> GetScreens()
    {
        yield return _mapScreen;
        yield return _businessUpgradeScreen;
        yield return _characterScreen;
        yield return _storeScreen;
        yield return _swagScreen;
    }

    /// <summary>
    /// Moves an object (a dialog shown outside the dialog stack) into the effects container.
    /// </summary>
    public void SetParentEffectsContainer(GameObject go)
    {
        go.transform.SetParent(_effectsContainer, false);
        go.transform.SetAsLastSibling();
    }
    #endregion

    #region Dialogs
    /// <summary>
    /// Loads the named dialog prefab in the background, then shows it and hands it to onShown.
    /// With instantClose the dialog disappears the moment it closes, otherwise at the end of that
    /// frame. Dialogs are always shown as soon as they are loaded (showImmediate changes nothing
    /// here). dialogLayer defaults to the dialog's depth in the stack.
    /// </summary>
    public void ShowDialogAsync<T>(string dialogName, bool instantClose = true, bool showImmediate = false, Action<T> onShown = null, int dialogLayer = DialogBase.UNDEFINED_DIALOG_LAYER) where T : DialogBase
    {
        AssetReferencePrefab reference = DataManager.instance.GetDialogAssetReference(dialogName);
        if (reference == null)
        {
            Debug.LogError("ScreenManager: no dialog named " + dialogName);
            return;
        }

        _loadingAsyncDialogCount++;
        StartCoroutine(LoadAndShowDialog(reference, dialogName, instantClose, showImmediate, onShown, dialogLayer));
    }

    private IEnumerator LoadAndShowDialog<T>(AssetReferencePrefab reference, string dialogName, bool instantClose, bool showImmediate, Action<T> onShown, int dialogLayer) where T : DialogBase
    {
        try
        {
            if (!reference.IsAssetLoaded)
            {
                yield return reference.LoadAsyncCoroutine(null);
            }
        }
        finally
        {
            _loadingAsyncDialogCount--;
        }

        GameObject prefab = reference.asset;
        if (prefab == null)
        {
            Debug.LogError("ScreenManager: dialog " + dialogName + " could not be loaded");
            yield break;
        }

        ShowDialog(prefab, dialogName, instantClose, showImmediate, onShown, dialogLayer);
    }

    /// <summary>
    /// Loads the named dialog prefab at once, shows it and hands it to onShown.
    /// </summary>
    public void ShowDialogSync<T>(string dialogName, bool instantClose = true, bool showImmediate = false, Action<T> onShown = null, int dialogLayer = DialogBase.UNDEFINED_DIALOG_LAYER) where T : DialogBase
    {
        AssetReferencePrefab reference = DataManager.instance.GetDialogAssetReference(dialogName);
        GameObject prefab = reference != null ? reference.asset : null;
        if (prefab == null)
        {
            Debug.LogError("ScreenManager: no dialog named " + dialogName);
            return;
        }

        ShowDialog(prefab, dialogName, instantClose, showImmediate, onShown, dialogLayer);
    }

    /// <summary>
    /// Shows a dialog from a prefab the caller already holds.
    /// </summary>
    public void ShowDialogSync<T>(GameObject prefab, bool instantClose = true, bool showImmediate = false, Action<T> onShown = null, int dialogLayer = DialogBase.UNDEFINED_DIALOG_LAYER) where T : DialogBase
    {
        if (prefab == null)
        {
            Debug.LogError("ScreenManager: no dialog prefab given");
            return;
        }

        ShowDialog(prefab, null, instantClose, showImmediate, onShown, dialogLayer);
    }

    private T ShowDialog<T>(GameObject prefab, string dialogName, bool instantClose, bool showImmediate, Action<T> onShown, int dialogLayer) where T : DialogBase
    {
        GameObject dialogObject = Instantiate(prefab);
        dialogObject.name = prefab.name;
        dialogObject.transform.SetParent(_dialogContainer, false);
        dialogObject.transform.SetAsLastSibling();
        dialogObject.SetActive(true);

        T dialog = dialogObject.GetComponent<T>();
        if (dialog == null)
        {
            Debug.LogError("ScreenManager: dialog " + prefab.name + " has no " + typeof(T).Name);
            Destroy(dialogObject);
            return null;
        }

        dialog.dialogLayer = dialogLayer != DialogBase.UNDEFINED_DIALOG_LAYER ? dialogLayer : DialogBase.ROOT_DIALOG_LAYER + _openDialogs.Count;

        // Only the top dialog reacts to the back button: the ones below stop updating until it
        // closes. The first dialog obscures the current screen, which stops taking input.
        if (_openDialogs.Count > 0)
        {
            _openDialogs[_openDialogs.Count - 1].enabled = false;
        }
        else
        {
            ScreenBase currentScreen = GetScreen(_currentScreenID);
            if (currentScreen != null)
            {
                currentScreen.OnObscured();
            }
        }

        _openDialogs.Add(dialog);
        _dialogNames[dialog] = dialogName ?? prefab.name;
        dialog.onClosed += (closedDialog) => RemoveDialog(closedDialog, instantClose);

        if (onShown != null)
        {
            onShown(dialog);
        }

        NotifyDialogWaiters(dialog);
        return dialog;
    }

    /// <summary>
    /// Closing a dialog removes it: it leaves the stack, the one below takes the back button
    /// again and its prefab is unloaded when it asks for that.
    /// </summary>
    private void RemoveDialog(DialogBase dialog, bool instantClose)
    {
        if (!_openDialogs.Remove(dialog))
        {
            return;
        }

        string dialogName;
        _dialogNames.TryGetValue(dialog, out dialogName);
        _dialogNames.Remove(dialog);

        if (_openDialogs.Count > 0)
        {
            _openDialogs[_openDialogs.Count - 1].enabled = true;
        }
        else
        {
            ScreenBase currentScreen = GetScreen(_currentScreenID);
            if (currentScreen != null)
            {
                currentScreen.OnUnobscured();
            }

            if (!keepOverlayActive)
            {
                HideOverlay();
            }
        }

        if (instantClose)
        {
            dialog.gameObject.SetActive(false);
        }
        dialog.transform.SetParent(null);
        Destroy(dialog.gameObject);

        if (dialog.unloadAssetAfterClose && !string.IsNullOrEmpty(dialogName) && !IsDialogNameOpen(dialogName))
        {
            DataManager.instance.UnloadDialogAssetReference(dialogName);
        }
    }

    /// <summary>
    /// Drops dialogs destroyed without being closed.
    /// </summary>
    private void PruneDestroyedDialogs()
    {
        _openDialogs.RemoveAll(dialog => dialog == null);
    }

    private bool IsDialogNameOpen(string dialogName)
    {
        foreach (var pair in _dialogNames)
        {
            if (pair.Value == dialogName)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The topmost open dialog of type T, or null.
    /// </summary>
    public T GetDialog<T>() where T : DialogBase
    {
        PruneDestroyedDialogs();
        for (int i = _openDialogs.Count - 1; i >= 0; i--)
        {
            T dialog = _openDialogs[i] as T;
            if (dialog != null)
            {
                return dialog;
            }
        }
        return null;
    }

    /// <summary>
    /// The topmost open dialog shown from the prefab of that name, or null.
    /// </summary>
    public DialogBase GetDialog(string dialogName)
    {
        PruneDestroyedDialogs();
        for (int i = _openDialogs.Count - 1; i >= 0; i--)
        {
            string name;
            if (_dialogNames.TryGetValue(_openDialogs[i], out name) && (name == dialogName || _openDialogs[i].name == dialogName))
            {
                return _openDialogs[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Hands over the open dialog of type T, or the next one shown.
    /// </summary>
    public void WaitForDialog<T>(Action<T> onDialogShown) where T : DialogBase
    {
        T dialog = GetDialog<T>();
        if (dialog != null)
        {
            onDialogShown(dialog);
            return;
        }

        _dialogWaiters.Add(new KeyValuePair<Func<DialogBase, bool>, Action<DialogBase>>(d => d is T, d => onDialogShown((T)d)));
    }

    /// <summary>
    /// Hands over the open dialog shown from the named prefab, or the next one shown.
    /// </summary>
    public void WaitForDialog(string dialogName, Action<DialogBase> onDialogShown)
    {
        DialogBase dialog = GetDialog(dialogName);
        if (dialog != null)
        {
            onDialogShown(dialog);
            return;
        }

        _dialogWaiters.Add(new KeyValuePair<Func<DialogBase, bool>, Action<DialogBase>>(d => GetDialog(dialogName) == d, onDialogShown));
    }

    private void NotifyDialogWaiters(DialogBase dialog)
    {
        for (int i = 0; i < _dialogWaiters.Count; i++)
        {
            var waiter = _dialogWaiters[i];
            if (waiter.Key(dialog))
            {
                _dialogWaiters.RemoveAt(i);
                i--;
                waiter.Value(dialog);
            }
        }
    }

    /// <summary>
    /// True when an open dialog is not one of the event dialogs (those marked IEventDialog, and the
    /// start dialog, which asks to load the event before it closes).
    /// </summary>
    public bool IsNonEventDialogOpen()
    {
        PruneDestroyedDialogs();
        foreach (DialogBase dialog in _openDialogs)
        {
            if (!(dialog is IEventDialog || dialog is EventStartDialog))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// A dialog may pop up now: the map is showing and idle, with no dialog, reveal or plot point
    /// running. A sequence step (the forced news) waits on it, so a running sequence does not count.
    /// </summary>
    public bool IsSafeToShowDialog()
    {
        return _isInitialized
            && _currentScreenID == ScreenID.Map
            && !isLoadingAsyncDialog
            && !isDialogOpen
            && !inCharacterRevealSequence
            && !inBusinessSparkleSequence
            && !inOffSeasonDialog
            && PlotPointDialog.activePlotPointCount == 0;
    }

    public bool CanShowPermanentPromoDialog()
    {
        return IsSafeToShowDialog() && UserData.current.contentMode != UserData.Content.TimeLimitedEvent;
    }

    public bool CanShowEventPromoDialog()
    {
        return IsSafeToShowDialog() && UserData.current.contentMode == UserData.Content.TimeLimitedEvent;
    }

    /// <summary>
    /// The event park may be left for the main park only from the idle map.
    /// </summary>
    public bool CanTransitionToMainGamePark()
    {
        return _isInitialized
            && _currentScreenID == ScreenID.Map
            && !isLoadingAsyncDialog
            && !IsNonEventDialogOpen()
            && !inCharacterRevealSequence
            && !inBusinessSparkleSequence;
    }

    public void ShowBasicPurchaseErrorDialog(PurchaseError purchaseError)
    {
        bool reload = purchaseError.type == PurchaseError.Type.PurchasingUnavailable || purchaseError.type == PurchaseError.Type.ConnectionError;

        ShowDialogAsync<BasicDialog>("BasicDialog", true, false, dialog =>
        {
            string title = UILocalizationSettings.main.purchaseErrorMessage.GetLocalized();
            string content = reload ? UILocalizationSettings.main.purchaseErrorReloadMessage.GetLocalized() : purchaseError.message;
            dialog.Initialize(title, content, UILocalizationSettings.main.okButton.GetLocalized(), null, null, true);
        });
    }
    #endregion

    #region Overlay
    public void ShowOverlay(Color color, float fadeDuration = 0f)
    {
        if (_overlay != null)
        {
            _overlay.color = color;
            _overlay.gameObject.SetActive(true);
            _overlay.transform.SetAsLastSibling();
        }
    }

    public void HideOverlay()
    {
        if (_overlay != null)
        {
            _overlay.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The tap blocker swallows every tap while it is up.
    /// </summary>
    public void ToggleTapBlocker(bool active)
    {
        if (_tapBlocker != null)
        {
            _tapBlocker.SetActive(active);
        }
    }
    #endregion

    #region Sequences
    /// <summary>
    /// Reveals a new or upgraded character on the map. With showMapScreen the map is brought up
    /// first; otherwise the reveal waits for the player to return to it. onComplete runs when the
    /// reveal ends.
    /// </summary>
    public void StartCharacterRevealSequence(CharacterData characterData, Action onComplete = null, bool showMapScreen = false)
    {
        if (showMapScreen)
        {
            ShowScreen(ScreenID.Map);
        }

        _mapScreen.ShowCharacterReveal(characterData);
        StartCoroutine(WaitForCharacterReveal(onComplete));
    }

    private IEnumerator WaitForCharacterReveal(Action onComplete)
    {
        while (inCharacterRevealSequence)
        {
            yield return null;
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    public void StartCostumeReveal(CostumeData costumeData, Action onComplete)
    {
        StartCoroutine(PlayCostumeRevealSequence(costumeData, onComplete));
    }

    /// <summary>
    /// Shows the new costume dialog and waits until it is closed.
    /// </summary>
    public IEnumerator PlayCostumeRevealSequence(CostumeData costumeData, Action onComplete)
    {
        bool closed = false;
        bool shown = false;

        ShowDialogAsync<NewCostumeDialog>("NewCostumeDialog", true, false, dialog =>
        {
            shown = true;
            dialog.onClosed += closedDialog => closed = true;
            dialog.Show(costumeData);
        });

        while (!closed && (shown || isLoadingAsyncDialog))
        {
            yield return null;
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Goes back to the map and plays the upgrade of the business there.
    /// </summary>
    public void StartBusinessUpgrade(Business business)
    {
        ShowScreen(ScreenID.Map);
        _mapScreen.StartCoroutine(_mapScreen.ShowBusinessUpgrade(business));
    }

    /// <summary>
    /// The upgrade animation object kept for a business; with createIfMissing it is made from the
    /// business's map panel.
    /// </summary>
    public GameObject GetBusinessUpgradePrefab(BusinessData businessData, bool createIfMissing)
    {
        GameObject prefab;
        if (_businessUpgradePrefabs.TryGetValue(businessData, out prefab) && prefab != null)
        {
            return prefab;
        }

        if (!createIfMissing || _mapScreen == null)
        {
            return null;
        }

        MapPanelItem mapPanel = _mapScreen.GetMapPanelItem(businessData);
        MapPanelBusinessUpgradeController controller = mapPanel != null ? mapPanel.GetComponent<MapPanelBusinessUpgradeController>() : null;
        if (controller == null)
        {
            return null;
        }

        prefab = Instantiate(controller.gameObject);
        _businessUpgradePrefabs[businessData] = prefab;
        return prefab;
    }

    /// <summary>
    /// Opens the crate: the crate is counted as opened, its cash and items are rolled and given,
    /// and the crate dialog shows them. onClosed runs when the dialog closes.
    /// </summary>
    public void RewardAndShowCrateDialog(CrateData crateData, string source, string subsource, string itemType, string itemName = "", string itemSubname = "", bool blockNextScreen = false, Action onClosed = null)
    {
        RewardAndShowCrateDialog(crateData, source, subsource, itemType, itemName, itemSubname, blockNextScreen, (CrateDialog dialog) =>
        {
            if (onClosed != null)
            {
                onClosed();
            }
        });
    }

    public void RewardAndShowCrateDialog(CrateData crateData, string source, string subsource, string itemType, string itemName, string itemSubname, bool blockNextScreen, Action<CrateDialog> onClosed)
    {
        UserData.current.AddCrate(crateData.crateType);

        // With blockNextScreen, queued sequences wait until the crate dialog is closed.
        if (blockNextScreen)
        {
            SequenceService.instance.delaySequence = true;
        }

        ShowDialogSync<CrateDialog>("CrateDialog", true, false, crateDialog =>
        {
            double cashReward = crateData.GetCrateRewardCash();
            if (cashReward > 0)
            {
                UserData.current.AddCurrency(UserData.Currency.Cash, cashReward, true, source, subsource, itemType, itemSubname, itemName, string.Empty, 0, 0, UserData.Content.None);
            }

            List<CrateItemDataBase> rewardItems = crateData.GetRewardItems(crateData.GetCrateWeightedContents());
            foreach (CrateItemDataBase item in rewardItems)
            {
                if (item != null)
                {
                    // Drawn once and whole, so the card and the trunkOpened report show what was given.
                    item.generatedQuantity = Math.Floor(item.GetRewardItemQuantity());
                    item.RewardPlayer(item.generatedQuantity, source, subsource, itemType, itemName, 0);
                    // The liquor crate's liquor also gets the friends' bonus that its card shows beside it.
                    int friendsBonus = item is LiquorsCrateItemData && CrateData.IsLaheysLiquorCrate(crateData) ? DataManager.instance.facebookFriendsConfigurationData.liquorBonus : 0;
                    if (friendsBonus > 0)
                    {
                        item.RewardPlayer(friendsBonus, source, subsource, itemType, itemName, 0);
                    }
                }
            }

            crateDialog.Show(cashReward, rewardItems, crateData, source, subsource, itemType, itemName);
            crateDialog.onClosed += closedDialog =>
            {
                if (blockNextScreen)
                {
                    SequenceService.instance.delaySequence = false;
                }

                if (onClosed != null)
                {
                    onClosed(crateDialog);
                }
            };
        });
    }

    /// <summary>
    /// After a long enough absence with cash earned meanwhile, shows what was earned. onDone gets
    /// the welcome back dialog once it closes, or null when none was shown.
    /// </summary>
    public void CheckWelcomeBack(TimeSpan timeAway, Action<DialogBase> onDone = null)
    {
        double cashWhileAway = UserData.current.cashWhileAway;

        if (timeAway.TotalSeconds < DataManager.instance.coreConfigurationData.minWelcomeBackTime || cashWhileAway <= 0)
        {
            if (onDone != null)
            {
                onDone(null);
            }
            return;
        }

        _mapScreen.goalDisplay.rewardTracker.WaitForWelcomeBack(true);

        ShowDialogAsync<WelcomeBackDialog>("WelcomeBackDialog", true, false, dialog =>
        {
            dialog.Show(timeAway, cashWhileAway);
            dialog.onClosed += closedDialog =>
            {
                UserData.current.cashWhileAway = 0;
                if (onDone != null)
                {
                    onDone(closedDialog);
                }
            };
        });
    }

    /// <summary>
    /// A player whose save is linked to game services is signed in again; onDone runs when that
    /// is over, or at once when nothing is needed.
    /// </summary>
    public IEnumerator LoginToGameServicesIfNeeded(Action onDone)
    {
        bool linked = !string.IsNullOrEmpty(SoltaVex.GenericStore.GenericStore.instance.gameServicesID);

        if (linked && !PlatformSyncService.instance.IsPlayerAuthenticated())
        {
            bool complete = false;
            PlatformSyncService.AuthenticateWithGameServices((success, error) =>
            {
                PlatformSyncService.instance.OnGameServicesAuthResponseReceivedHandler(success, error, () => complete = true);
            });

            while (!complete)
            {
                yield return null;
            }
        }

        if (onDone != null)
        {
            onDone();
        }
    }
    #endregion
}
