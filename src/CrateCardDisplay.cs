/*
 * Shows a crate's icon and name from whatever progress data it was given. Setup stores the data
 * and refreshes, Cleanup forgets it, and entering a screen refreshes again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Card of a crate: its icon and name.
/// </summary>
public class CrateCardDisplay : CardDisplayBase, ICardDisplay
{
    #region Inspector Data
    [Header("Crate Card Display Settings")]
    [SerializeField]
    protected Image _crateIcon;

    [SerializeField]
    protected TextMeshProUGUI _nameText;
    #endregion

    [System.NonSerialized]
    protected IProgressData _progressData;

    public virtual void Setup(IProgressData progressData)
    {
        _progressData = progressData;
        Refresh();
    }

    public virtual void Cleanup()
    {
        _progressData = null;
    }

    public virtual void Refresh()
    {
        // Nothing is drawn before Setup or after Cleanup.
        if (_progressData == null)
        {
            return;
        }

        if (_crateIcon != null)
        {
            _crateIcon.sprite = _progressData.GetDisplayIcon();
        }
        if (_nameText != null)
        {
            _nameText.text = _progressData.GetDisplayName();
        }
    }

    public virtual void OnScreenEnter()
    {
        Refresh();
    }

    /// <summary>
    /// Crate cards have no badges, so both notification states are ignored.
    /// </summary>
    public virtual void SetAffordableNotificationState(bool state)
    {
    }

    public virtual void SetNewNotificationState(bool state)
    {
    }

    #region ICardDisplay
    GameObject ICardDisplay.gameObject
    {
        get { return this.gameObject; }
    }

    Transform ICardDisplay.transform
    {
        get { return this.transform; }
    }
    #endregion
}
