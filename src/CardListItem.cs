using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A compact card row: the item's icon and name, and, for an owned item, its level and card
/// progress toward the next upgrade.
/// </summary>
public class CardListItem : MonoBehaviour
{
    [SerializeField]
    private Image _icon;
    [SerializeField]
    private TextMeshProUGUI _nameText;
    [SerializeField]
    private TextMeshProUGUI _levelText;
    [SerializeField]
    private GameObject _progressContainer;
    [SerializeField]
    private Slider _progressBar;
    [SerializeField]
    private TextMeshProUGUI _cardCountText;
    [SerializeField]
    private Button _button;

    private IUpgradeable _upgradeable;
    private Action<IUpgradeable> _onPressed;

    private void Awake()
    {
        if (_button != null)
        {
            _button.onClick.AddListener(HandlePressed);
        }
    }

    /// <summary>
    /// An owned item: its level and progress show, and a press reports it to onPressed.
    /// </summary>
    public void Setup(IUpgradeable upgradeable, Action<IUpgradeable> onPressed, bool showProgress)
    {
        _upgradeable = upgradeable;
        _onPressed = onPressed;

        IProgressData data = upgradeable.GetDataAsset();
        ShowData(data);

        if (_levelText != null)
        {
            _levelText.gameObject.SetActive(true);
            _levelText.text = upgradeable.GetUpgradeLevel().ToString();
        }

        if (_progressContainer != null)
        {
            _progressContainer.SetActive(showProgress);
        }

        if (showProgress)
        {
            int owned = UserData.current.cards.GetCardAmount(data.GetLegacyCardType());
            UpgradeCosts costs = upgradeable.GetUpgradeCosts();
            int required = costs != null ? costs.cards : 0;

            if (_cardCountText != null)
            {
                _cardCountText.text = costs != null ? string.Format("{0}/{1}", owned, required) : UILocalizationSettings.main.upgradeButtonMaxLevelReached.GetLocalized();
            }
            if (_progressBar != null)
            {
                _progressBar.value = costs == null ? 1f : (required > 0 ? Mathf.Clamp01((float)owned / required) : 0f);
            }
        }
    }

    /// <summary>
    /// An item the player does not have: only its icon and name show.
    /// </summary>
    public void Setup(IProgressData data)
    {
        _upgradeable = null;
        _onPressed = null;

        ShowData(data);

        if (_levelText != null)
        {
            _levelText.gameObject.SetActive(false);
        }
        if (_progressContainer != null)
        {
            _progressContainer.SetActive(false);
        }
    }

    private void ShowData(IProgressData data)
    {
        if (_icon != null)
        {
            _icon.sprite = data.GetDisplayIcon();
        }
        if (_nameText != null)
        {
            _nameText.text = data.GetDisplayName().ToUpper();
        }
    }

    private void HandlePressed()
    {
        if (_onPressed != null && _upgradeable != null)
        {
            _onPressed(_upgradeable);
        }
    }
}
