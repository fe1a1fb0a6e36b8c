/*
 * Asset made from the Events/Event UI Settings menu that names the prefabs for the event dialogs
 * (start, info, complete, leave, loading) and the event buttons (enter, complete, leave). Every
 * field is a weak asset reference, and each property returns that reference's asset as a
 * GameObject at the time it is read. The class only exposes these prefabs; it holds no state and
 * has no methods of its own.
 */
using SoltaVex.Services.AssetManagement;
using UnityEngine;

[CreateAssetMenu(menuName = "Events/Event UI Settings")]
public class EventUISettings : ScriptableObject
{
    [HeaderAttribute("Dialogs")]
    [SerializeField, WeakReference] private AssetReferencePrefab _eventStartDialog;
    [SerializeField, WeakReference] private AssetReferencePrefab _eventInfoDialog;
    [SerializeField, WeakReference] private AssetReferencePrefab _eventCompleteDialog;
    [SerializeField, WeakReference] private AssetReferencePrefab _eventLeaveDialog;
    [SerializeField, WeakReference] private AssetReferencePrefab _eventLoadingDialog;
    
    [HeaderAttribute("Buttons")]
    [SerializeField, WeakReference] private AssetReferencePrefab _eventEnterButton;
    [SerializeField, WeakReference] private AssetReferencePrefab _eventCompleteButton;
    [SerializeField, WeakReference] private AssetReferencePrefab _eventLeaveButton;
    
    public GameObject eventStartDialog => _eventStartDialog.asset;
    public GameObject eventInfoDialog => _eventInfoDialog.asset;
    public GameObject eventCompleteDialog => _eventCompleteDialog.asset;
    public GameObject eventLeaveDialog => _eventLeaveDialog.asset;
    public GameObject eventLoadingDialog => _eventLoadingDialog.asset;
    
    public GameObject eventEnterButton => _eventEnterButton.asset;
    public GameObject eventCompleteButton => _eventCompleteButton.asset;
    public GameObject eventLeaveButton => _eventLeaveButton.asset;
}
