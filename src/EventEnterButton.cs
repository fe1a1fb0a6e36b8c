/*
 * Shows the spinning rays only on the player's first event start.
 */
using UnityEngine;

public class EventEnterButton : EventButton 
{
    [SerializeField]
    private GameObject _spinningRays = null;

    protected override void OnInitialize()
    {
        _spinningRays.SetActive(UserData.current.eventUserDataProgress.isFirstStart);
    }
}
