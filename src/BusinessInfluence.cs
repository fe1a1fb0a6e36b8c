/// <summary>
/// What a character or costume bonus acts on: one business, every business, or the player's tap
/// power. Player, Click and Global are the names other screens give the tap power influence.
/// Unity stores enum fields as integers, so never reorder members.
/// </summary>
public enum BusinessInfluence
{
    One,
    All,
    TapPower,
    Player = TapPower,
    Click = TapPower,
    Global = TapPower,
}
