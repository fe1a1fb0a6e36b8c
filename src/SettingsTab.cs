/*
 * Tints the tab image with the selected colour on focus and the normal colour on blur, before
 * raising the base events.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsTab : SingleTab
{
    [SerializeField]
    private Image _image;
    [SerializeField]
    private Color _selectedColor;
    [SerializeField]
    private Color _color;

    public override void Focus()
    {
        _image.color = _selectedColor;
        base.Focus();
    }

    public override void Blur()
    {
        _image.color = _color;
        base.Blur();
    }
}
