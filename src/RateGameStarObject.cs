/*
 * Forwards a press on one star to its RateGameStars container, passing its own GameObject. It does
 * nothing if no container is assigned.
 */
using UnityEngine;

public class RateGameStarObject : MonoBehaviour
{
    [SerializeField] private RateGameStars _starContainer = default;
    public void Setup()
    {
    }

    public void CleanUp()
    {
    }

    public void OnRateStarPressed()
    {
        if (null != _starContainer)
        {
            _starContainer.OnRateStarPressed(gameObject);
        }
    }
}
