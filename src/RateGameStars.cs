/*
 * Holds the row of star images for the rate dialog and keeps the chosen rating. Setup resets the
 * rating to -1 and shows every star inactive. A press fills the stars up to the pressed one and
 * notifies the parent dialog.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RateGameStars : MonoBehaviour
{
    [SerializeField] private GameObject[] _starImages = default;
    private int _currentRating;
    private RateGameDialog _parentDialog;
    
    public int currentRating
    {
        get { return _currentRating; }
    }

    public void Setup(RateGameDialog parentDialog)
    {
        _parentDialog = parentDialog;
        _currentRating = -1;
        DisableAllStars();
    }

    public void CleanUp()
    {
    }

    /// <summary>
    /// Stars before and including the pressed one get the active sprite, and all after it get the
    /// inactive one. The rating becomes the pressed index plus one. For example, with five stars,
    /// pressing the third fills indices 0 to 2 and sets the rating to 3. If the object is not in
    /// the array, every star turns active and the rating stays as it was.
    /// </summary>
    public void OnRateStarPressed(GameObject rateStarPressed)
    {
        int i;
        bool active = false;
        for (i = 0; i < _starImages.Length; i ++)
        {
            GameObject star = _starImages[i];
            if (!active)
            {
                star.GetComponent<Image>().sprite = DataManager.instance.coreConfigurationData.starImageActive.asset;
            }
            else
            {
                star.GetComponent<Image>().sprite = DataManager.instance.coreConfigurationData.starImageInactive.asset;
            }
            if (star == rateStarPressed)
            {
                active = true;
                _currentRating = i + 1;
            }
        }
        _parentDialog.OnRateStarPressed();
    }

    private void DisableAllStars()
    {
        foreach (GameObject star in _starImages)
        {
            star.GetComponent<Image>().sprite = DataManager.instance.coreConfigurationData.starImageInactive.asset;
        }
    }
}
