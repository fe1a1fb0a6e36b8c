using UnityEngine;

/// <summary>
/// The business building on a map panel: it places the business prefab in the panel, turns its
/// signs to the panel's side, and plays the renovation through the business animator, whose
/// "Level" picks the building of each upgrade level and "IsUpgrade" plays the change.
/// </summary>
public class MapPanelBusinessUpgradeController : MonoBehaviour
{
    private static readonly int _hashLevel = Animator.StringToHash("Level");
    private static readonly int _hashIsUpgrade = Animator.StringToHash("IsUpgrade");

    private MapPanelItem _mapPanel;
    private GameObject _businessDisplay;
    private Animator _businessUpgradeAnimator;

    /// <summary>
    /// The animator of the business building; null until Init has placed the building.
    /// </summary>
    public Animator BusinessUpgradeAnimator { get { return _businessUpgradeAnimator; } }

    /// <summary>
    /// Places the building of the panel's business at its current upgrade level.
    /// </summary>
    public void Init()
    {
        _mapPanel = GetComponent<MapPanelItem>();
        Business business = _mapPanel.business;
        if (business == null)
        {
            return;
        }

        if (_businessDisplay == null)
        {
            GameObject prefab = business.businessData.businessPrefab;
            if (prefab == null)
            {
                return;
            }

            Transform container = _mapPanel.businessContainer != null ? _mapPanel.businessContainer : transform;
            _businessDisplay = Instantiate(prefab);
            _businessDisplay.transform.SetParent(container, false);
            _businessUpgradeAnimator = _businessDisplay.GetComponent<Animator>();
        }

        int level = business.purchased ? business.GetUpgradeLevel() : 0;
        ApplyLevel(level, false);
    }

    /// <summary>
    /// Turns the building's signs toward the panel's side of the map.
    /// </summary>
    public void SetSignOrientation()
    {
        if (_businessDisplay == null || _mapPanel == null)
        {
            return;
        }

        foreach (BusinessSign sign in _businessDisplay.GetComponentsInChildren<BusinessSign>(true))
        {
            sign.SetSign(_mapPanel.businessOrientation);
        }
    }

    /// <summary>
    /// Starts the renovation into the given level.
    /// </summary>
    public void StartUpgrade(int upgradeLevel)
    {
        ApplyLevel(upgradeLevel, true);
    }

    /// <summary>
    /// Ends the renovation: the building rests at the given level.
    /// </summary>
    public void FinishUpgrade(int upgradeLevel)
    {
        ApplyLevel(upgradeLevel, false);
    }

    private void ApplyLevel(int upgradeLevel, bool isUpgrading)
    {
        if (_businessUpgradeAnimator != null)
        {
            _businessUpgradeAnimator.SetBool(_hashIsUpgrade, isUpgrading);
            _businessUpgradeAnimator.SetInteger(_hashLevel, upgradeLevel);
        }

        if (_businessDisplay != null && _mapPanel != null && _mapPanel.business != null)
        {
            RectTransform rect = _businessDisplay.GetComponent<RectTransform>();
            if (rect != null)
            {
                rect.anchoredPosition = _mapPanel.business.businessData.GetRenovationOffset(upgradeLevel);
            }
        }
    }
}
