using System;
using TMPro;
using UnityEngine;

/// <summary>
/// A banner presenting a newly unlocked item: its title and description play through the
/// animator, whose unlock state reports back through HandleAnimationComplete.
/// </summary>
public class ItemPresentation : MonoBehaviour
{
    #region Inspector Data
    [SerializeField]
    private TextMeshProUGUI _titleText;
    [SerializeField]
    private TextMeshProUGUI _descriptionText;
    [SerializeField]
    private Animator _animator;
    #endregion

    private Action<ItemPresentation> _onComplete;

    public void Show(string title, string description, Action<ItemPresentation> onComplete)
    {
        _onComplete = onComplete;

        if (_titleText != null)
        {
            _titleText.text = title;
        }
        if (_descriptionText != null)
        {
            _descriptionText.text = description;
        }

        gameObject.SetActive(true);

        if (_animator != null && _animator.runtimeAnimatorController != null)
        {
            _animator.SetTrigger("Present");
        }
        else
        {
            // Without an animation there is nothing to wait for.
            HandleAnimationComplete();
        }
    }

    /// <summary>
    /// The presentation is over: it reports once to its controller.
    /// </summary>
    public void HandleAnimationComplete()
    {
        Action<ItemPresentation> onComplete = _onComplete;
        _onComplete = null;

        if (onComplete != null)
        {
            onComplete(this);
        }
    }
}
