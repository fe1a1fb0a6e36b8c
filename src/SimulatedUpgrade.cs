/// <summary>
/// Builds one log string from an upgrade's costs, adding a clause only for each nonzero cash, card
/// or liquor cost, so all-zero costs give an empty string; balances are read from the current user
/// data when it is called, so they show the state at that moment.
/// </summary>
public static class SimulatedUpgrade {
    public static string GetUpgradeCostLog(UpgradeCosts cost, string displayName, string cardType)
    {
        string log = string.Empty;

        if (cost.cash > 0) 
            log += string.Format("spent {0} cash,player cash balance is now {1}", cost.cash, UserData.current.cash);

        if (cost.cards > 0)
            log += string.Format("player spent {0} cards for {1},player {1} card balance now {2},", cost.cards, displayName, cardType);

        if (cost.liquor > 0)
            log += string.Format("player spent {0} liquor,player liquor balance now {1},", cost.liquor, UserData.current.liquors);

        return log;
    }
}
