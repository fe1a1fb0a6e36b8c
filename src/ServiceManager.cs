using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The object the services sit on. Initialize starts every ServiceBase on this object and its
/// children, in the order of the services list and then in the order the components were added,
/// so a service listed or added after another can rely on it being started.
/// </summary>
public class ServiceManager : MonoBehaviour
{
    private static ServiceManager _instance;

    public static ServiceManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ServiceManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Services that must start before the others, in order.
    /// </summary>
    [SerializeField]
    private List<ServiceBase> _services = new List<ServiceBase>();

    private bool _isInitialized;

    public bool isInitialized
    {
        get { return _isInitialized; }
    }

    private void Awake()
    {
        _instance = this;
    }

    private void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Can be yielded on; it ends once every service's Initialize has been called. A service that
    /// finishes its setup in a coroutine may still be getting ready then.
    /// </summary>
    public Coroutine Initialize()
    {
        return StartCoroutine(InitializeCoroutine());
    }

    private IEnumerator InitializeCoroutine()
    {
        List<ServiceBase> ordered = new List<ServiceBase>();
        foreach (ServiceBase service in _services)
        {
            if (service != null && !ordered.Contains(service))
            {
                ordered.Add(service);
            }
        }
        foreach (ServiceBase service in GetComponentsInChildren<ServiceBase>(true))
        {
            if (!ordered.Contains(service))
            {
                ordered.Add(service);
            }
        }

        foreach (ServiceBase service in ordered)
        {
            if (service != null)
            {
                service.Initialize();
            }
        }

        _isInitialized = true;
        yield break;
    }
}
