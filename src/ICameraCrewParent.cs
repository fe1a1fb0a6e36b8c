using UnityEngine;

/// <summary>
/// A map tile the liquor ad camera crew can stand on; the crew is parented under it.
/// </summary>
public interface ICameraCrewParent
{
    Transform transform { get; }
}
