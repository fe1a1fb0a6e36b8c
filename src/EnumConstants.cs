using System;

/// <summary>
/// Each concrete platform owns one bit and the groups are unions of those bits. Test membership
/// with HasFlag or &amp;, not ==. For example, Standalone is 4|8|16|32 = 60 and All is 63.
/// </summary>
[Flags]
public enum Platform
{
    None = 0,
    Android = 1 << 0,
    iOS = 1 << 1,

    Mobile = Android | iOS,

    FacebookGameroomPC = 1 << 2,
    FacebookGameroomOSX = 1 << 3,

    FacebookGameroom = FacebookGameroomPC | FacebookGameroomOSX,

    SteamPC = 1 << 4,
    SteamOSX = 1 << 5,

    Steam = SteamPC | SteamOSX,

    /// <summary>
    /// PC and OSX group by operating system across both stores.
    /// </summary>
    PC = FacebookGameroomPC | SteamPC,
    OSX = FacebookGameroomOSX | SteamOSX,

    Standalone = PC | OSX,

    All = Mobile | Standalone,
}

public enum DeviceModel
{
    None = 0,
    All,

    //DeviceModels
    IPhoneX,
    IPad,
    IPadAspectDevice
}

public enum EventGameState
{
    Idle,                       //The player is not in an event.
    Upcoming,                   //The player is not in the event but it's going to start soon.

    Playable,                   //The event playable, but they haven't started it yet
    Playing,                    //The player is actively playing the event.

    RewardsUnavailable,         //The player is waiting for cached rewards to be made during the event.
    CollectRewards,             //The player is able to collect event rewards.

    WaitingForLeaderboardRewards,//The player is waiting for a new cached leaderboard to be made during the event.
    CollectLeaderboardRewards,  //The player is able to collect event leaderboard rewards.
}

/// <summary>
/// Values 0 to 3 are implicit. BusinessCards is pinned at 5 and Currency at 6, so 4 has no name.
/// </summary>
public enum CrateDropItemBaseType
{
    Character,
    CharacterCards,

    Costume,
    CostumeCards,

    BusinessCards = 5,

    Currency = 6,
}

public enum CrateContentType
{
    Cash        = 0,
    HashCoins   = 1,
    Card        = 2,
    Character   = 3,
    Liquors     = 4,
    Costume     = 5,
    Shard       = 6
}

public enum LeaderboardDateTargets
{
    EventEndTime,
    UtcNow
}

/// <summary>
/// No member is zero, so default(LeaderboardType) has no name. For example, FriendsEvent is 1|8 =
/// 9.
/// </summary>
[Flags]
public enum LeaderboardType
{
    Friends  = (1 << 0),
    Global   = (1 << 1),
    MainGame = (1 << 2),
    Event    = (1 << 3),

    FriendsMainGame = Friends | MainGame,
    FriendsEvent    = Friends | Event,
    GlobalEvent     = Global  | Event,
}
