using UnityEngine;

/// <summary>
/// Something a plot point can copy above the dim screen: it says when it is ready, then builds the
/// copy that is shown in its place.
/// </summary>
public interface IDuplicatable
{
    bool IsReadyToDuplicate();
    GameObject CreateVisualDuplicate();
}
