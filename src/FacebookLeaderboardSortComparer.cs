/// <summary>
/// Orders leaderboard entries for Facebook players by season index, highest first, and breaks ties
/// by display name in culture-sensitive string order. For example, season 5 sorts ahead of season
/// 3, and two season-4 players named "A" and "B" sort A first.
/// </summary>
public class FacebookLeaderboardSortComparer : LeaderboardSortComparer
{
    public FacebookLeaderboardSortComparer() : base() { }

    protected override int AreNonNullCompare(LeaderboardEntry x, LeaderboardEntry y)
    {
        AbstractFacebookPlayer playerX = x.player as AbstractFacebookPlayer;
        AbstractFacebookPlayer playerY = y.player as AbstractFacebookPlayer;

        int sortValue;

        double seasonindexX = playerX.seasonIndex;
        double seasonindexY = playerY.seasonIndex;

        //Sort by level
        if (seasonindexX > seasonindexY) {
            sortValue = -1;
        } else if (seasonindexX < seasonindexY) {
            sortValue = 1;
        } else {
            //If the same use username
            sortValue = playerX.displayName.CompareTo(playerY.displayName);
        }

        return sortValue;
    }
}
