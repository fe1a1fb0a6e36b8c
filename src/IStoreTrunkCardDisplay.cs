using System;
using UnityEngine;

/// <summary>
/// A trunk (crate) card of the store screen.
/// </summary>
public interface IStoreTrunkCardDisplay
{
    void Setup(SeasonData.SeasonalStoreCrateData crate, Action<CrateData> callback);
    void Refresh();
    void UpdateNotifications();
    bool CompareCrateData(CrateData crateData);
    CrateData GetCrateData();
    void OnScreenEnter();
    GameObject gameObject { get; }
    Transform transform { get; }
}
