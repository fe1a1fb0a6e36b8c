using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns the graphic on its object gray: 0 shows its own colour, 1 shows it fully gray, values
/// between blend the two.
/// </summary>
public class GrayScaleUI : MonoBehaviour
{
    [SerializeField]
    [Range(0f, 1f)]
    private float _grayScaleValue = 1f;

    private Graphic _graphic;
    private Color _originalColor;
    private bool _hasOriginalColor;

    private void Awake()
    {
        CacheGraphic();
        SetGrayScaleValue(_grayScaleValue);
    }

    private void CacheGraphic()
    {
        if (_hasOriginalColor)
        {
            return;
        }

        _graphic = GetComponent<Graphic>();
        if (_graphic != null)
        {
            _originalColor = _graphic.color;
            _hasOriginalColor = true;
        }
    }

    public void SetGrayScaleValue(float value)
    {
        _grayScaleValue = Mathf.Clamp01(value);
        CacheGraphic();

        if (_graphic == null)
        {
            return;
        }

        float gray = _originalColor.r * 0.299f + _originalColor.g * 0.587f + _originalColor.b * 0.114f;
        Color grayColor = new Color(gray, gray, gray, _originalColor.a);
        _graphic.color = Color.Lerp(_originalColor, grayColor, _grayScaleValue);
    }

    /// <summary>
    /// Grays every graphic under root (root included), adding the component where it is missing.
    /// </summary>
    public static void AddToChildren(Transform root, float grayScaleValue = 1f)
    {
        if (root == null)
        {
            return;
        }

        foreach (Graphic graphic in root.GetComponentsInChildren<Graphic>(true))
        {
            GrayScaleUI grayScale = graphic.GetComponent<GrayScaleUI>();
            if (grayScale == null)
            {
                grayScale = graphic.gameObject.AddComponent<GrayScaleUI>();
            }
            grayScale.SetGrayScaleValue(grayScaleValue);
        }
    }
}
