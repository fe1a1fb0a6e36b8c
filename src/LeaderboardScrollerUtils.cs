/*
 * Builds a leaderboard list from the given players plus the active player, sorts it with the
 * supplied comparer and numbers ranks from one; the active player's entry is also returned through
 * the ref parameter.
 */
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardScrollerUtils
{

    public static List<LeaderboardEntry> GenerateLeaderboardEntries(AbstractPlayer activePlayer, List<AbstractPlayer> players, BaseSortComparer<LeaderboardEntry> sortComparer, UserData.Content contentMode, ref LeaderboardEntry activePlayerEntry)
    {
        List<LeaderboardEntry> entries = new List<LeaderboardEntry>();

        for (int i = 0; i < players.Count; i++)
        {
            AbstractPlayer currentPlayer = players[i];

            LeaderboardEntry entry = new LeaderboardEntry(false, contentMode, currentPlayer);
            entries.Add(entry);
        }

        // Add the active player.
        activePlayerEntry = new LeaderboardEntry(true, contentMode, activePlayer);

        entries.Add(activePlayerEntry);

        // Ranks are assigned after sorting, so they follow comparer order; List.Sort is unstable,
        // so tied entries may land in any order.
        entries.Sort(sortComparer);

        for (int i = 0; i < entries.Count; i++)
        {
            // Ranks start at 1: with three players plus the active one, ranks run 1 to 4.
            entries[i].rank = i + 1;
        }

        return entries;
    }
}
