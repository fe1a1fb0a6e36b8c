/*
 * Serializes inspector settings for a full-size RectTransform, a scale factor defaulting to 1, an
 * aspect ratio and an AspectRatioFitter mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class PortraitScaler : MonoBehaviour
{
    #region Inspectors

    [Header("Settings")]

    [SerializeField]
    private RectTransform _fullRect;

    [SerializeField]
    private float _factor = 1.0f;

    [SerializeField]
    private float _aspectRatio = 0.5625f; // 9:16

    [SerializeField]
    private AspectRatioFitter.AspectMode _aspectMode = AspectRatioFitter.AspectMode.HeightControlsWidth;

    #endregion
}
