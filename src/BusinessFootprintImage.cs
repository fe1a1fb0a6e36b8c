/*
 * Moves this image while a duplicate is made: before duplication it goes under the enclosing
 * MapPanelItem as first child, remembering its parent and sibling index; afterwards it returns
 * there, or destroys itself if no MapPanelItem was found.
 */
using UnityEngine;
using UnityEngine.UI;

public class BusinessFootprintImage : MonoBehaviour, IDuplicationListener
{
    [SerializeField] private GameObject _imageGO;
    private int _indexInHierarchy;
    private Transform _parent;
    private MapPanelItem _mapPanelItem;

    public void TurnOff()
    {
        _imageGO.SetActive(false);
    }

    public void TurnOn()
    {
        _imageGO.SetActive(true);
    }

    public void OnBeforeDuplicate()
    {     
        _mapPanelItem = GetComponentInParent<MapPanelItem>();

        if (_mapPanelItem != null)
        {
            _indexInHierarchy = transform.GetSiblingIndex();
            _parent = transform.parent;

            transform.SetParent(_mapPanelItem.transform);
            transform.SetAsFirstSibling();
        }
    }

    public void OnAfterDuplicate()
    {
        if (_mapPanelItem != null && _parent != null)
        {
            transform.SetParent(_parent);
            transform.SetSiblingIndex(_indexInHierarchy);
        }
        else
        {
            Destroy(gameObject);
        }
    }

}
