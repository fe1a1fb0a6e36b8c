using UnityEngine;
using TMPro;

/// <summary>
/// Row of the global event leaderboard: rank, name and the player's projected event cash, in
/// the event's cash colour when it has one.
/// </summary>
public class GlobalEventLeaderboardPanel : AbstractLeaderboardPanel {

    #region Data

    [SerializeField]
    private TextMeshProUGUI _cashText;

    #endregion

    #region Methods

    public override void RenderEntry(LeaderboardEntryRenderData entryRenderData, Type panelType) {
        base.RenderEntry(entryRenderData, panelType);

        if (DataManager.instance.eventData != null) {
            EventData.AltCurrencyData altCurrencyData = DataManager.instance.eventData.GetAlternativeCurrency(UserData.Currency.Cash);
            if (altCurrencyData != null) {
                _cashText.color = altCurrencyData.hudTextColor;
            }
        }

        _cashText.text = FormattingUtilities.GetFormattedNumber(entryRenderData.entry.eventProgress, true, true, 2);
    }
    #endregion
}
