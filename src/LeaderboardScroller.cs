using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scrollable list of leaderboard rows. Each entry gets a copy of the row template in the list
/// container; the active player is also shown in the footer row, whose tap scrolls the list to
/// the player. A list without other players shows the empty description instead.
/// </summary>
public class LeaderboardScroller : MonoBehaviour
{
    /// <summary>
    /// Texts the scroller shows that depend on the leaderboard.
    /// </summary>
    public class LocalizationParameters
    {
        private readonly string _emptyListDescription;

        public LocalizationParameters(string emptyListDescription)
        {
            _emptyListDescription = emptyListDescription;
        }

        public string emptyListDescription
        {
            get { return _emptyListDescription; }
        }
    }

    #region Inspector

    [SerializeField] private ScrollRect _scrollRect;
    [SerializeField] private RectTransform _listContainer;
    [SerializeField] private AbstractLeaderboardPanel _panelTemplate;
    [SerializeField] private AbstractLeaderboardPanel _userFooterPanel;
    [SerializeField] private GameObject _emptyListContainer;
    [SerializeField] private TextMeshProUGUI _emptyListText;

    #endregion

    #region Private Members

    [NonSerialized] private readonly List<AbstractLeaderboardPanel> _panels = new List<AbstractLeaderboardPanel>();
    [NonSerialized] private LeaderboardEntryRenderData _activeEntry;
    [NonSerialized] private List<LeaderboardEntryRenderData> _entries;

    #endregion

    #region Unity Methods

    private void Awake()
    {
        // The template only serves as the source of the rows.
        if (_panelTemplate != null)
        {
            _panelTemplate.gameObject.SetActive(false);
        }

        if (_userFooterPanel != null)
        {
            _userFooterPanel.onPanelClicked += HandleUserFooterClicked;
            _userFooterPanel.gameObject.SetActive(false);
        }

        if (_emptyListContainer != null)
        {
            _emptyListContainer.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        if (_userFooterPanel != null)
        {
            _userFooterPanel.onPanelClicked -= HandleUserFooterClicked;
        }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Replaces the rows with one per entry, in the given order. enabled says whether the list
    /// can be scrolled.
    /// </summary>
    public void Render(LeaderboardEntryRenderData activeEntry, List<LeaderboardEntryRenderData> entries, LocalizationParameters localizationParameters, bool enabled)
    {
        Clear();

        _activeEntry = activeEntry;
        _entries = entries;

        bool hasOtherPlayers = false;
        if (entries != null)
        {
            foreach (LeaderboardEntryRenderData entry in entries)
            {
                AbstractLeaderboardPanel panel = Instantiate(_panelTemplate, _listContainer);
                panel.gameObject.SetActive(true);
                panel.RenderEntry(entry, AbstractLeaderboardPanel.Type.PlayerList);
                _panels.Add(panel);

                hasOtherPlayers |= !entry.isActivePlayer;
            }
        }

        if (_emptyListContainer != null)
        {
            _emptyListContainer.SetActive(!hasOtherPlayers);
        }

        if (_emptyListText != null && localizationParameters != null)
        {
            _emptyListText.text = localizationParameters.emptyListDescription;
        }

        if (_userFooterPanel != null && activeEntry != null)
        {
            _userFooterPanel.gameObject.SetActive(true);
            _userFooterPanel.RenderEntry(activeEntry, AbstractLeaderboardPanel.Type.UserFooter);
        }

        if (_scrollRect != null)
        {
            _scrollRect.enabled = enabled;
            _scrollRect.verticalNormalizedPosition = 1f;
        }
    }

    /// <summary>
    /// Removes every row and hides the footer and the empty description.
    /// </summary>
    public void Clear()
    {
        foreach (AbstractLeaderboardPanel panel in _panels)
        {
            if (panel != null)
            {
                Destroy(panel.gameObject);
            }
        }
        _panels.Clear();
        _activeEntry = null;
        _entries = null;

        if (_userFooterPanel != null)
        {
            _userFooterPanel.gameObject.SetActive(false);
        }

        if (_emptyListContainer != null)
        {
            _emptyListContainer.SetActive(false);
        }
    }

    /// <summary>
    /// Scrolls so the active player's row is in view: the top of the list for the first row, the
    /// bottom for the last. Does nothing before entries are rendered.
    /// </summary>
    public void ScrollToPlayer(LeaderboardEntryRenderData activeEntry, List<LeaderboardEntryRenderData> entries)
    {
        if (activeEntry == null || entries == null || _scrollRect == null)
        {
            return;
        }

        int index = entries.IndexOf(activeEntry);
        if (index < 0)
        {
            index = entries.FindIndex(entry => entry.isActivePlayer);
        }
        if (index < 0)
        {
            return;
        }

        _scrollRect.verticalNormalizedPosition = entries.Count > 1 ? 1f - (float)index / (entries.Count - 1) : 1f;
    }

    #endregion

    #region Private Methods

    private void HandleUserFooterClicked()
    {
        ScrollToPlayer(_activeEntry, _entries);
    }

    #endregion
}
