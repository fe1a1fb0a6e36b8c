/*
 * Renders one leaderboard row, used as an item in a virtualized list and also as a header or
 * footer panel. The list calls SetDataContext, which renders the entry as a list row. RenderEntry
 * sets the rank text, style and player details, and it follows the entry's progress event so the
 * player part redraws when progress changes. The style depends on rank, on whether the row is the
 * active player, on the current event theme and on reward tiers. Hiding toggles the required
 * Canvas rather than the GameObject.
 */
using SoltaVex.Services.AssetManagement;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform), typeof(Canvas))]
public abstract class AbstractLeaderboardPanel : MonoBehaviour, IHideable, SRF.UI.Layout.IVirtualView {
    /// <summary>
    /// Style set in the inspector; its sprite and font material come through the weak asset
    /// references' asset property.
    /// </summary>
    [Serializable]
    public class PanelStyle {
        [SerializeField, WeakReference]
        protected AssetReferenceMaterial _fontMaterial;
        [SerializeField, WeakReference]
        protected AssetReferenceSprite _panel;
        [SerializeField]
        protected Color _nameColour = Color.black;

        public virtual Color nameColour {
            get { return _nameColour; }
        }
        public virtual Sprite panel {
            get { return _panel.asset; }
        }
        public virtual Material fontMaterial {
            get { return _fontMaterial.asset; }
        }
    }

    /// <summary>
    /// Style built at runtime from objects already in memory, bypassing the asset references; used
    /// for reward-tier panels.
    /// </summary>
    public class RuntimePanelStyle : PanelStyle {
        private Material _runtimeFontMaterial;
        private Sprite _runtimePanel;

        public RuntimePanelStyle(Material fontMaterial, Color nameColour, Sprite panel) {
            _runtimeFontMaterial = fontMaterial;
            _nameColour = nameColour;       
            _runtimePanel = panel;
        }

        public override Material fontMaterial {
            get { return _runtimeFontMaterial; }
        }

        public override Sprite panel {
            get { return _runtimePanel; }
        }
    }

    /// <summary>
    /// Marked as flags, but the shown code only compares single values; UserHeader is 0, so it
    /// matches no bit.
    /// </summary>
    [Flags]
    public enum Type {
        UserHeader = 0,
        UserFooter = (1 << 0),
        PlayerList = (1 << 1)
    }

    /// <summary>
    /// Invoked by the panel button, which RenderPlayer enables only for the footer type.
    /// </summary>
    public Action onPanelClicked;

    #region Data

    #region UI

    [Header("Panel")]
    [SerializeField]
    protected Image _panelBackgroundImage;
    [SerializeField]
    protected Button _panelButton;
    [SerializeField]
    protected Animator _panelButtonAnimator;


    [Header("Rank")]
    [SerializeField]
    protected GameObject _rankContainer;
    [SerializeField]
    protected RectTransform _rankContainerTransform;
    [SerializeField]
    protected TextMeshProUGUI _rankText;
    [SerializeField]
    protected RectTransform _rankTextTransform;

    [Header("Player")]
    [SerializeField]
    protected TextMeshProUGUI _nameText;

    [Header("Leaderboard Progress")]
    [SerializeField, FormerlySerializedAs("_resultsContainer")]
    protected GameObject _leaderboardProgressContainer;

    #endregion

    #region Private

    /// <summary>
    /// These fields are set by Awake and RenderEntry, and cleared again in OnDestroy.
    /// </summary>
    [NonSerialized]
    private Canvas _panelCanvas;
    [NonSerialized]
    private RectTransform _rectTransform;
    [NonSerialized]
    private AbstractPlayer _player;
    [NonSerialized]
    private LeaderboardEntryRenderData _entryRenderData;
    /// <summary>
    /// OnEventProgressChanged re-renders with this type, so a progress update keeps the last height
    /// and button state.
    /// </summary>
    [NonSerialized]
    private Type _panelType = Type.PlayerList;

    #endregion

    #region Misc

    /// <summary>
    /// Heights are written to the RectTransform's sizeDelta.y by UpdatePanelHeightByType, chosen by
    /// panel type.
    /// </summary>
    [Header("Misc")]
    [SerializeField]
    protected float _heightInHeader = 167F;
    [SerializeField]
    protected float _heightInFooter = 180F;
    [SerializeField]
    protected float _heightInList = 167F;

    #endregion

    #endregion

    #region Properties

    /// <summary>
    /// Reads the Canvas cached in Awake, so it is only valid after Awake has run.
    /// </summary>
    public bool isHidden {
        get { return !_panelCanvas.enabled; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Disabling the Canvas hides the row while the GameObject stays active.
    /// </summary>
    public virtual void Hide() {
        _panelCanvas.enabled = false;
    }

    public virtual void Show() {
        _panelCanvas.enabled = true;
    }

    private void Awake() {
        _panelCanvas = GetComponent<Canvas>();
        _rectTransform = GetComponent<RectTransform>();

        _panelButton.onClick.AddListener(HandlePanelClicked);
    }

    /// <summary>
    /// Unsubscribes from the last entry so that entry stops holding this panel through its event.
    /// </summary>
    private void OnDestroy() {
        if (_entryRenderData != null) {
            _entryRenderData.entry.OnEventProgressChanged -= OnEventProgressChanged;
        }

        _player = null;
        _entryRenderData = null;

        if (_panelButton != null) {
            _panelButton.onClick.RemoveListener(HandlePanelClicked);
        }
    }

    /// <summary>
    /// Redraws only the player part; rank and style keep their last values.
    /// </summary>
    private void OnEventProgressChanged() {
        RenderPlayer(_player, _panelType);
    }

    /// <summary>
    /// Always renders as a list row; the data is cast with as.
    /// </summary>
    public void SetDataContext(object data) {
        LeaderboardEntryRenderData renderData = data as LeaderboardEntryRenderData;
        RenderEntry(renderData);
    }

    private void RenderEntry(LeaderboardEntryRenderData entryRenderData) {
        RenderEntry(entryRenderData, Type.PlayerList);
    }

    /// <summary>
    /// The previous entry's handler is removed before the new one is added, so a recycled row
    /// follows only its current entry. A rank of -1 hides the rank text but keeps its container; a
    /// rank of 7 shows "#7".
    /// </summary>
    public virtual void RenderEntry(LeaderboardEntryRenderData entryRenderData, Type panelType) {
        if (_entryRenderData != null) {
            _entryRenderData.entry.OnEventProgressChanged -= OnEventProgressChanged;
        }

        _entryRenderData = entryRenderData;
        _panelType = panelType;
        _entryRenderData.entry.OnEventProgressChanged += OnEventProgressChanged;

        _rankContainer.SetActive(true);
        int rank = entryRenderData.rank;
        if (rank == -1) {
            _rankText.enabled = false;
        }
        else {
            _rankText.enabled = true;
            _rankText.text = string.Format("#{0}", rank);
        }

        UpdatePanelStyle(GetPanelStyle(panelType, entryRenderData));
        RenderPlayer(entryRenderData.player, panelType);
    }

    protected virtual void RenderPlayer(AbstractPlayer playerData) {
        RenderPlayer(playerData, Type.PlayerList);
    }

    /// <summary>
    /// Only the footer panel can be clicked: the button and its animator are enabled for UserFooter
    /// alone.
    /// </summary>
    protected virtual void RenderPlayer(AbstractPlayer playerData, Type panelType) {
        _player = playerData;

        _nameText.text = playerData.displayName;

        bool isButtonEnabled = panelType == Type.UserFooter;
        _panelButton.enabled = isButtonEnabled;
        _panelButtonAnimator.enabled = isButtonEnabled;

        UpdatePanelHeightByType(panelType);
        _leaderboardProgressContainer.SetActive(true);
    }

    /// <summary>
    /// isOtherPlayer is true only for list rows that are not the active player. Rank 1 gets a
    /// first-place style. Other players get the event style when it is valid, otherwise the friends
    /// style. Every other case gets the user style. For a global leaderboard entry with rewards,
    /// the sprite is then swapped for the tier sprite, while the font and colour stay. Example: a
    /// global entry at rank 5 with rewards keeps its base font and colour but uses the sprite for
    /// its tierPlacement.
    /// </summary>
    protected virtual PanelStyle GetPanelStyle(Type panelType, LeaderboardEntryRenderData entryRenderData) {
        PanelStyle panelStyle;

        LeaderboardConfigurationData leaderboardConfigurationData = DataManager.instance.leaderboardConfigurationData;
        bool isFirstInLeaderboard = entryRenderData.rank == 1;
        bool isOtherPlayer = panelType == Type.PlayerList && !entryRenderData.isActivePlayer;

        bool isGlobalLeaderboard = entryRenderData.leaderboardType == LeaderboardType.GlobalEvent;

        if (isFirstInLeaderboard) {
            panelStyle = isOtherPlayer ? leaderboardConfigurationData.leaderboardFirstPlacePanelStyle : leaderboardConfigurationData.leaderboardUserFirstPlacePanelStyle;
        }
        else if (isOtherPlayer) {
            bool isEventOn = UserData.current.eventSummaryState.isForCurrentEvent;
            if (isEventOn) {
                bool eventAssetsAreValid;
                EventThemeSettings eventThemeSettings = DataManager.instance.eventData.themeSettings;
                // The theme keeps separate styles for global and friends rows.
                PanelStyle eventPanelStyle = entryRenderData.leaderboardType == LeaderboardType.GlobalEvent ? eventThemeSettings.leaderboardGlobalPlayerPanelStyle : eventThemeSettings.leaderboardFriendsPanelStyle;
                // Any exception while checking the event style counts as invalid, so the friends
                // style is used instead.
                try {
                    eventAssetsAreValid = eventPanelStyle != null && eventPanelStyle.fontMaterial != null && eventPanelStyle.panel != null;
                }
                catch (Exception) {
                    eventAssetsAreValid = false;
                }

                if (eventAssetsAreValid) {
                    panelStyle = eventPanelStyle;
                }
                else {
                    Debug.LogWarning("[LeaderboardPanel] Using main game leaderboardResults panel style instead of event one because the event one is invalid!");
                    panelStyle = leaderboardConfigurationData.leaderboardFriendsPanelStyle;
                }
            }
            else {
                panelStyle = leaderboardConfigurationData.leaderboardFriendsPanelStyle;
            }
        }
        else {
            panelStyle = leaderboardConfigurationData.leaderboardUserPanelStyle;
        }

        bool showTieredPanelStyle = isGlobalLeaderboard && entryRenderData.hasRewards;
        if (showTieredPanelStyle) {
            RewardTierDisplaySettings rewardTierDisplaySettings = DataManager.instance.leaderboardConfigurationData.leaderboardTieredPanels;
            Sprite tieredPanel = rewardTierDisplaySettings.GetAssetBasedOnTier(entryRenderData.tierPlacement);
            panelStyle = new RuntimePanelStyle(panelStyle.fontMaterial, panelStyle.nameColour, tieredPanel);
        }

        return panelStyle;
    }

    /// <summary>
    /// UserFooter uses the footer height, UserHeader the header height, and any other value the
    /// list height; only the height changes, not the width.
    /// </summary>
    protected void UpdatePanelHeightByType(Type panelType) {
        float newHeight;
        switch (panelType) {
            case Type.UserHeader:
                newHeight = _heightInHeader;
                break;
            case Type.UserFooter:
                newHeight = _heightInFooter;
                break;
            default:
                newHeight = _heightInList;
                break;
        }

        _rectTransform.sizeDelta = new Vector2(_rectTransform.sizeDelta.x, newHeight);
    }

    private void UpdatePanelStyle(PanelStyle panelStyle) {
        _nameText.fontMaterial = panelStyle.fontMaterial;
        _nameText.color = panelStyle.nameColour;
        _panelBackgroundImage.sprite = panelStyle.panel;
    }

    private void HandlePanelClicked() {
        if (onPanelClicked != null) {
            onPanelClicked.Invoke();
        }
    }

    /// <summary>
    /// Placeholder shown while data loads. It hides the rank and progress, disables clicks and
    /// shows the localized loading text.
    /// </summary>
    public virtual void ShowLoadingDisplay(Type panelType) {
        _panelButton.enabled = false;
        _rankContainer.SetActive(false);
        _nameText.text = DataManager.instance.facebookFriendsConfigurationData.friendsPanelLoading.GetLocalized();
        _leaderboardProgressContainer.SetActive(false);

        UpdatePanelHeightByType(panelType);
    }

    #endregion
}
