/*
 * Serializable inspector data that ties a HUD button to a screen, with an unlock season and a
 * count of completed goals required.
 */
using System;
using UnityEngine;

[Serializable]
public class HudButtonSettings
{
    [SerializeField]
    private int _unlockSeason;
    [SerializeField]
    private int _completedGoalsRequired;
    [SerializeField]
    private ScreenID _screenId = ScreenID.BusinessUpgrade;

    public ScreenID screenId { get { return _screenId; } }
    public int unlockSeason { get { return _unlockSeason; } }
    public int completedGoalsRequired { get { return _completedGoalsRequired; } }
}
