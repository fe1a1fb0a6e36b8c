/*
 * Runs a one-time tip motion: Move starts a coroutine that waits _disappearDelay seconds, then
 * yields on Auto.MoveTo with this transform, _finalPosition, _moveDuration and _easeType, while
 * isMoving reports that it has begun.
 */
using System.Collections;

using UnityEngine;

public class BossFightTapTip : MonoBehaviour
{
    #region Private Fields

    [SerializeField]
    private EaseType _easeType;

    private bool _isMoving = false;

    #endregion

    #region Inspectable

    [SerializeField]
    private float _disappearDelay = 3.0f;

    [SerializeField]
    private float _moveDuration = 1.0f;

    [SerializeField]
    private Vector2 _finalPosition = Vector2.zero;

    #endregion

    #region Properties

    public bool isMoving { get { return _isMoving; } }

    #endregion

    #region Public Methods

    public void Move()
    {
        // _isMoving is never cleared, so only the first Move call on a component starts the
        // coroutine.
        if (!_isMoving)
        {
            _isMoving = true;
            StartCoroutine(MoveCoroutine());
        }
    }

    #endregion

    #region Private Methods

    IEnumerator MoveCoroutine()
    {
        // A delay of zero or less skips the wait.
        if (_disappearDelay > 0)
        {
            yield return new WaitForSeconds(_disappearDelay);
        }

        yield return StartCoroutine(Auto.MoveTo(transform, _finalPosition, _moveDuration, _easeType));
    }

    #endregion
}
