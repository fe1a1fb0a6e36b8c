using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// This class dynamically adjusts the pixel drag threshold for a UI InputModule based on a calibrated <see cref="_referenceDPI"/> and <see cref="_referencePixelDrag"/>
/// </summary>
public class AdaptiveEventSystemDragThreshold : MonoBehaviour {
    [SerializeField]
    private EventSystem _eventSystem;
    [SerializeField]
    private int _referenceDPI = 100;
    [SerializeField]
    private float _referencePixelDrag = 8;

    private void Awake()
    {
        UpdatePixelDrag(Screen.dpi);
    }

    /// <summary>
    /// Updates the pixel drag thresold for drag events on the event system with respect to the provided screen DPI.
    /// </summary>
    public void UpdatePixelDrag(float screenDpi)
    {
        // For example, 400 dpi with a reference of 100 and 8 px gives 32 px. Screen.dpi is 0 when
        // the platform can't report it, which gives a threshold of 0.
        _eventSystem.pixelDragThreshold = Mathf.RoundToInt(screenDpi / _referenceDPI * _referencePixelDrag);
    }
}
