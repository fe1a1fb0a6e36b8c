using UnityEngine;
using UnityEngine.Scripting;

/// <summary>
/// A simple class to attach to a UI canvas (and the like) that will set it to DontDestroyOnLoad.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour
{
    /// <summary>
    /// [Preserve] keeps this method through managed code stripping even when no code calls it
    /// directly.
    /// </summary>
    [Preserve]
    public void Destroy()
    {
        Destroy(this.gameObject);
    }

    private void Start()
    {
        // DontDestroyOnLoad acts on the whole GameObject, and Unity keeps it across scene loads
        // only when it is a root object.
        DontDestroyOnLoad(gameObject);
    }
}
