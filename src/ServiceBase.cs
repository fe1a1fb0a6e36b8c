using UnityEngine;

/// <summary>
/// Base of the game's services. A service is a component on the ServiceManager's object (or below
/// it); ServiceManager.Initialize calls Initialize once the game's data and user exist. A service
/// whose setup takes time calls base.Initialize when it is ready.
/// </summary>
public class ServiceBase : MonoBehaviour
{
    protected bool _isInitialized;

    public bool isInitialized
    {
        get { return _isInitialized; }
    }

    public virtual void Initialize()
    {
        _isInitialized = true;
    }

    protected virtual void OnDestroy()
    {
        _isInitialized = false;
    }
}
