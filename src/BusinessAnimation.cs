/*
 * On each enable, jumps the animator's layer 0 to the configured state at the configured
 * normalized-time offset; turnOff hides a separate configured object.
 */
using UnityEngine;


public class BusinessAnimation :  MonoBehaviour
{
    [SerializeField]
    private GameObject _animationObject;

    [SerializeField]
    private string _stateName;

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private float _offset;

    private void OnEnable()
    {
        SetOffset();
    }

    private void SetOffset()
    {        
        _animator.Play(_stateName, 0, _offset);
    }   

    public void turnOff()
    {
        _animationObject.gameObject.SetActive(false);
    }
}
