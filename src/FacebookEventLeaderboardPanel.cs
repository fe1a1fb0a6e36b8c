/*
 * Friends event row that adds a cash progress value and sizes the rank box to fit its text. It
 * runs the base rendering first, then adjusts the rank container width, colours the cash text from
 * the event's alternative currency when there is one, and writes the entry's formatted progress.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class FacebookEventLeaderboardPanel : AbstractFacebookLeaderboardPanel {

    #region Data

    [SerializeField]
    private TextMeshProUGUI _cashText;

    #endregion

    #region Methods

    /// <summary>
    /// Runs after base.RenderEntry because the width depends on the rank text the base just wrote.
    /// </summary>
    public override void RenderEntry(LeaderboardEntryRenderData entryRenderData, Type panelType) {
        base.RenderEntry(entryRenderData, panelType);

        // Width is the text's preferred width plus 1.8 times the text's x offset. Example: a width
        // of 60 and an offset of 10 give 78; the height is unchanged.
        Vector2 preferredValues = _rankText.GetPreferredValues(_rankText.text);
        preferredValues.x += _rankTextTransform.anchoredPosition.x * 1.8f;
        _rankContainerTransform.sizeDelta = new Vector2(preferredValues.x, _rankContainerTransform.sizeDelta.y);

        // With no event data or no alternative for Cash, the cash text keeps its current colour.
        if (DataManager.instance.eventData != null) {
            EventData.AltCurrencyData altCurrencyData = DataManager.instance.eventData.GetAlternativeCurrency(UserData.Currency.Cash);
            if(altCurrencyData != null) {
                _cashText.color = altCurrencyData.hudTextColor;
            }
        }

        // Shows the entry's event progress through the shared number formatter.
        _cashText.text = FormattingUtilities.GetFormattedNumber(entryRenderData.entry.eventProgress, true, true, 2);
    }
    #endregion
}
