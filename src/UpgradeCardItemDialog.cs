/*
 * Dialog whose Show method sets its title text and icon sprite.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpgradeCardItemDialog : DialogBase
{
    [SerializeField] TextMeshProUGUI _titleText;
    [SerializeField] Image _icon;

    public void Show(string title, Sprite icon)
    {
        _titleText.text = title;
        _icon.sprite = icon;
    }
}
