/*
 * Writes a season number and an optional title into two text fields and toggles the whole object;
 * the title write is skipped when no title field is assigned.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// Will reveal the seasonNumber and will also reveal the seasonText if it is filled.
/// </summary>
public class SeasonUnlockDisplay : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Optional title")]
    private TextMeshProUGUI _seasonText = default;

    [SerializeField]
    [Tooltip("Required season number")]
    private TextMeshProUGUI _seasonNumberText = default;

    public void Setup(string seasonText, int seasonNumber)
    {
        SetTitle(seasonText);
        SetNumber(seasonNumber);
    }    
    
    public void Setup(string seasonText, CharacterData characterData)
    {
        SetTitle(seasonText);
        // Shows the season after unlockSeason, e.g. an unlockSeason of 4 displays 5.
        var nextSeason = characterData.unlockSeason + 1;
        SetNumber(nextSeason);
    }

    public void SetNumber(int seasonNumber)
    {
        _seasonNumberText.text = seasonNumber.ToString();
    }

    public void SetTitle(string seasonTitle)
    {
        if(_seasonText != null)
        {
            _seasonText.text = seasonTitle;
        }
    }

    public void Show(bool show)
    {
        gameObject.SetActive(show);
    }
}
