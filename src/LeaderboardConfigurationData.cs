/*
 * Holds the leaderboard screen settings as an inspector-edited asset: the results poll interval,
 * the on-screen texts, the list layout values, the row panel styles, the reward tier display
 * settings, a crate item fallback generator and a plot point sequence for the rewarded leaderboard
 * FTUE. Every text property calls GetLocalized each time it is read and keeps no cached string.
 * The layout, style and fallback properties return the serialized values unchanged. The FTUE
 * property hands back the asset held by its asset reference.
 */
using SoltaVex.Services.AssetManagement;
using SoltaVex.Services.Localization;
using SoltaVex.RalleTo.Features.PlotPoints;
using UnityEngine;
using UnityEngine.Serialization;

using SoltaVex.Core;

[CreateAssetMenu(menuName = "Settings/LeaderboardResults")]
public class LeaderboardConfigurationData : ScriptableObject
{
    public const string ACTIVE_PLAYER_NAME = "Me";

    /// <summary>
    /// Returned unchanged by leaderboardResultsPollFrequencySeconds, with no lower bound applied,
    /// so a zero or negative value set in the asset reaches callers as it is.
    /// </summary>
    [SerializeField] private int _leaderboardResultsPollFrequencySeconds;

    /// <summary>
    /// Each field below is resolved only when its matching string property is read, so no
    /// translated text is stored in the asset.
    /// </summary>
    [Header("Localization")]
    [SerializeField] private LocalizableString _globalLeaderboardTabName;
    [SerializeField] private LocalizableString _friendsLeaderboardTabName;
    [SerializeField] private LocalizableString _leaderboardListEmptyDescription;
    [SerializeField] private LocalizableString _leaderboardFinalResultsTitle;
    [SerializeField] private LocalizableString _continueToRewards;
    [SerializeField] private LocalizableString _waitingForLeaderboardResultsTitle;
    [SerializeField] private LocalizableString _waitingForLeaderboardResultsContent;
    [SerializeField] private LocalizableString _waitingForLeaderboardResultsButtonTitle;
    [SerializeField] private LocalizableString _noInternetConnectionTitle;
    [SerializeField] private LocalizableString _noInternetConnectionBody;

    [Header("List Parameters")]
    [SerializeField] private RectOffset _padding;
    [SerializeField] private int _spacing;
    [SerializeField] private int _rowPadding;
    [SerializeField] private bool _stickToBottom;
    [SerializeField]
    [Tooltip("[VirtualVerticalLayoutGroup] Only Lower or Upper alignment is supported.")]
    private TextAnchor _childAlignment;

    [Header("Panel Styles")]
    [SerializeField] private AbstractLeaderboardPanel.PanelStyle _leaderboardUserPanelStyle;
    [SerializeField] private AbstractLeaderboardPanel.PanelStyle _leaderboardUserFirstPlacePanelStyle;
    [SerializeField] private AbstractLeaderboardPanel.PanelStyle _leaderboardFirstPlacePanelStyle;
    /// <summary>
    /// FormerlySerializedAs lets Unity load values saved under the name
    /// _leaderboardOtherPlacePanelStyle into this field. Removing the attribute would drop any
    /// style still stored under that name.
    /// </summary>
    [SerializeField] [FormerlySerializedAs("_leaderboardOtherPlacePanelStyle")] private AbstractLeaderboardPanel.PanelStyle _leaderboardFriendsPanelStyle;

    [Header("Reward Tier Panel Styles")]
    [SerializeField] private RewardTierDisplaySettings _rewardTierdPanels;
    [SerializeField] private RewardTierDisplaySettings _leaderboardTieredPanels;

    [Header("Reward Fallbacks")]
    [SerializeField] private CrateItemFallbackGenerator _crateItemFallbackGenerator;
    
	[Header("FTUE")]
    [SerializeField, WeakReference] private AssetReferencePlotPointSequenceData _rewardedLeaderboardFTUEData;

    public int leaderboardResultsPollFrequencySeconds { get { return _leaderboardResultsPollFrequencySeconds; } }

    /// <summary>
    /// Each read runs a new lookup. A caller that stores the returned string keeps the text
    /// resolved at that moment, even if the localization changes later.
    /// </summary>
    public string globalLeaderboardTabName
    {
        get
        {
            return _globalLeaderboardTabName.GetLocalized();
        }
    }

    public string friendsLeaderboardTabName
    {
        get
        {
            return _friendsLeaderboardTabName.GetLocalized();
        }
    }

    public string leaderboardListEmptyDescription
    {
        get
        {
            return _leaderboardListEmptyDescription.GetLocalized();
        }
    }

    public string leaderboardFinalResultsTitle
    {
        get
        {
            return _leaderboardFinalResultsTitle.GetLocalized();
        }
    }

    public string continueToRewards
    {
        get
        {
            return _continueToRewards.GetLocalized();
        }
    }

    public string waitingForLeaderboardResultsTitle
    {
        get
        {
            return _waitingForLeaderboardResultsTitle.GetLocalized();
        }
    }

    public string waitingForLeaderboardResultsContent
    {
        get
        {
            return _waitingForLeaderboardResultsContent.GetLocalized();
        }
    }

    public string waitingForLeaderboardResultsButtonTitle
    {
        get
        {
            return _waitingForLeaderboardResultsButtonTitle.GetLocalized();
        }
    }

    public string noInternetConnectionTitle
    {
        get
        {
            return _noInternetConnectionTitle.GetLocalized();
        }
    }

    public string noInternetConnectionBody
    {
        get
        {
            return _noInternetConnectionBody.GetLocalized();
        }
    }

    /// <summary>
    /// The layout values below are passed through as set in the inspector. No range or alignment
    /// check is made here.
    /// </summary>
    public RectOffset padding { get { return _padding; } }
    public int spacing { get { return _spacing; } }
    public int rowPadding { get { return _rowPadding; } }
    public bool stickToBottom { get { return _stickToBottom; } }
    public TextAnchor childAlignment { get { return _childAlignment; } }


    public AbstractLeaderboardPanel.PanelStyle leaderboardUserPanelStyle { get { return _leaderboardUserPanelStyle; } }
    public AbstractLeaderboardPanel.PanelStyle leaderboardUserFirstPlacePanelStyle { get { return _leaderboardUserFirstPlacePanelStyle; } }
    public AbstractLeaderboardPanel.PanelStyle leaderboardFirstPlacePanelStyle { get { return _leaderboardFirstPlacePanelStyle; } }
    public AbstractLeaderboardPanel.PanelStyle leaderboardFriendsPanelStyle { get { return _leaderboardFriendsPanelStyle; } }

    public RewardTierDisplaySettings rewardTierdPanels { get { return _rewardTierdPanels; } }
    public RewardTierDisplaySettings leaderboardTieredPanels { get { return _leaderboardTieredPanels; } }

    public CrateItemFallbackGenerator crateItemFallbackGenerator { get { return _crateItemFallbackGenerator; } }

    /// <summary>
    /// Reads the asset property of the plot point sequence reference. This class does not load the
    /// reference itself.
    /// </summary>
    public PlotPointSequenceData rewardedLeaderboardFTUEData { get { return _rewardedLeaderboardFTUEData.asset; } }
}
