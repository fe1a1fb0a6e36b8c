using UnityEngine;

/// <summary>
/// The HUD of the map scene: the top bar with the three currency bars, the bottom bar with the
/// screen buttons, the promo and video ad buttons, and the effects container drawn over them.
/// </summary>
public class HudManager : MonoBehaviour
{
    private static HudManager _instance;

    /// <summary>
    /// The HudManager of the loaded scene, found on first use.
    /// </summary>
    public static HudManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = GameObject.FindObjectOfType<HudManager>();
            }
            return _instance;
        }
    }

    #region Inspector Data
    [Header("Top HUD")]
    [SerializeField]
    private GameObject _topHud;
    [SerializeField]
    private CashBar _cashBar;
    [SerializeField]
    private LiquorsBar _liquorBar;
    [SerializeField]
    private HashCoinBar _hashCoinBar;
    [SerializeField]
    private PromoAttract _promoAttractButton;
    [SerializeField]
    private VideoAdButton _videoAdsButton;

    [Header("Bottom HUD")]
    [SerializeField]
    private GameObject _bottomHud;
    [SerializeField]
    private ScreenButton _businessScreenButton;
    [SerializeField]
    private ScreenButton _characterScreenButton;
    [SerializeField]
    private ScreenButton _storeScreenButton;

    [Header("Effects")]
    [SerializeField]
    private RectTransform _effectsContainer;
    #endregion

    private bool _canUseScreenButtons = true;
    private bool _isInitialized;

    public CashBar cashBar { get { return _cashBar; } }
    public LiquorsBar liquorBar { get { return _liquorBar; } }
    public HashCoinBar hashCoinBar { get { return _hashCoinBar; } }
    public PromoAttract promoAttractButton { get { return _promoAttractButton; } }
    public VideoAdButton videoAdsButton { get { return _videoAdsButton; } }
    public RectTransform effectsContainer { get { return _effectsContainer; } }

    public GameObject businessScreenButton { get { return _businessScreenButton != null ? _businessScreenButton.gameObject : null; } }
    public GameObject characterScreenButton { get { return _characterScreenButton != null ? _characterScreenButton.gameObject : null; } }
    public GameObject storeScreenButton { get { return _storeScreenButton != null ? _storeScreenButton.gameObject : null; } }

    /// <summary>
    /// False while a goal sequence holds the screen buttons disabled.
    /// </summary>
    public bool canUseScreenButtons { get { return _canUseScreenButtons; } }

    private void Awake()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }

        foreach (ScreenButton button in GetScreenButtons())
        {
            if (button != null)
            {
                button.Unsubscribe();
            }
        }
    }

    /// <summary>
    /// Called once the user is loaded: the bars follow content changes, the screen buttons take
    /// their badges and lock state, and the currency amounts are shown.
    /// </summary>
    public void Initialize()
    {
        if (_liquorBar != null)
        {
            _liquorBar.Initialize();
        }

        foreach (ScreenButton button in GetScreenButtons())
        {
            if (button != null)
            {
                button.Subscribe();
                button.ConditionalEnable();
            }
        }

        if (_videoAdsButton != null)
        {
            _videoAdsButton.Initialize();
        }

        _canUseScreenButtons = true;
        _isInitialized = true;
        UpdateHud();
    }

    private void Update()
    {
        if (_isInitialized)
        {
            UpdateHud();
        }
    }

    /// <summary>
    /// Shows the current user's currencies (less the offsets of loot in flight) in the bars.
    /// </summary>
    public void UpdateHud()
    {
        if (UserData.current == null)
        {
            return;
        }

        if (_cashBar != null)
        {
            _cashBar.UpdateHud();
        }
        if (_liquorBar != null)
        {
            _liquorBar.UpdateHud();
        }
        if (_hashCoinBar != null)
        {
            _hashCoinBar.UpdateHud();
        }
    }

    public void ShowTopHud(bool animate)
    {
        SetHudActive(_topHud, true);
        UpdateHud();
    }

    public void ShowBottomHud(bool animate)
    {
        SetHudActive(_bottomHud, true);
    }

    public void HideTopHud()
    {
        SetHudActive(_topHud, false);
    }

    public void HideBottomHud()
    {
        SetHudActive(_bottomHud, false);
    }

    private static void SetHudActive(GameObject hud, bool active)
    {
        if (hud != null && hud.activeSelf != active)
        {
            hud.SetActive(active);
        }
    }

    /// <summary>
    /// Locks every screen button, whatever the configuration says.
    /// </summary>
    public void DisableScreenButtons()
    {
        _canUseScreenButtons = false;

        foreach (ScreenButton button in GetScreenButtons())
        {
            if (button != null)
            {
                button.UnconditionalDisable();
            }
        }
    }

    /// <summary>
    /// Unlocks the screen buttons the configuration allows for the current season.
    /// </summary>
    public void ConditionalEnableScreenButtons()
    {
        _canUseScreenButtons = true;

        foreach (ScreenButton button in GetScreenButtons())
        {
            if (button != null)
            {
                button.ConditionalEnable();
            }
        }
    }

    /// <summary>
    /// Tells each screen button which screen is now shown: the button of the new screen grows, the
    /// one of the old screen shrinks.
    /// </summary>
    public void HandleScreenChanged(ScreenID newScreen, ScreenID oldScreen)
    {
        foreach (ScreenButton button in GetScreenButtons())
        {
            if (button != null)
            {
                button.Shrink(oldScreen);
                button.Grow(newScreen);
            }
        }
    }

    /// <summary>
    /// The HUD's settings button: opens the settings dialog.
    /// </summary>
    public void HandleSettingsButtonPressed()
    {
        ScreenManager.instance.ShowDialogAsync<SettingsDialog>(DialogConstants.SETTINGS_DIALOG, true, false, dialog => dialog.Setup());
    }

    public void PlayBusinessButtonGlow()
    {
        PlayGlow(_businessScreenButton);
    }

    public void PlayCharacterButtonGlow()
    {
        PlayGlow(_characterScreenButton);
    }

    public void PlayStoreButtonGlow()
    {
        PlayGlow(_storeScreenButton);
    }

    private static void PlayGlow(ScreenButton button)
    {
        if (button == null)
        {
            return;
        }

        Animator animator = button.GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger("Glow");
        }
    }

    /// <summary>
    /// The button a card of this kind flies to: businesses to the business screen button,
    /// characters and costumes to the character screen button.
    /// </summary>
    public RectTransform GetScreenButtonTransfromForUpgradeableType(UpgradeableType upgradeableType)
    {
        switch (upgradeableType)
        {
            case UpgradeableType.Business:
                return GetRectTransform(_businessScreenButton);
            case UpgradeableType.Character:
            case UpgradeableType.Costume:
                return GetRectTransform(_characterScreenButton);
            default:
                return null;
        }
    }

    /// <summary>
    /// The button a shard flies to: character-unlock shards to the character screen button, trunk
    /// shards to the store button.
    /// </summary>
    public RectTransform GetScreenButtonTransfromForShardRewardType(ShardData.RewardType rewardType)
    {
        switch (rewardType)
        {
            case ShardData.RewardType.CharacterUnlock:
                return GetRectTransform(_characterScreenButton);
            case ShardData.RewardType.TrunkOpening:
                return GetRectTransform(_storeScreenButton);
            default:
                return null;
        }
    }

    private static RectTransform GetRectTransform(ScreenButton button)
    {
        return button != null ? button.transform as RectTransform : null;
    }

    private ScreenButton[] GetScreenButtons()
    {
        return new ScreenButton[] { _businessScreenButton, _characterScreenButton, _storeScreenButton };
    }
}
