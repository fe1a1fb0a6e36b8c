/*
 * Shows progress by resizing an Image's RectTransform. Awake records the image's full width and
 * height. Setting progress clamps it to 0–1 and sets the width to that fraction of the full width.
 * With vertical shrink on, progress at or below the minimum also scales the height. GetPositionAtT
 * returns the world point at fraction t along the bar's full length.
 */
using SoltaVex.Core;
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
	[Tooltip("Make sure this Image is at the width it should be at when representing 100%")]
	[SerializeField]
	private Image progressBar;

	[SerializeField]
	[Range(0f, 1f)]
	private float _minProgressValue;

	[SerializeField]
	private float _shrinkFactor;

	[SerializeField]
	private bool _verticalShrink;

	private float? _progress;

	protected RectTransform _progressBarRect;

	protected float _width;

	protected float _height;

	public float progress
	{
		get
		{
			return (!_progress.HasValue) ? 0f : _progress.Value;
		}
		set
		{
			// The raw value is compared with the clamped stored one, so setting 1.5 twice resizes
			// the bar both times.
			if (!_progress.HasValue || _progress != value)
			{
				_progress = Mathf.Clamp01(value);
				_progressBarRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _width * _progress.Value);
				_progressBarRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _height);
				if (_progress <= _minProgressValue && _verticalShrink)
				{
					// For example, progress 0.1 with a shrink factor of 0.5 gives 0.6 of the full
					// height.
					_progressBarRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _height * (_progress.Value + _shrinkFactor));
				}
			}
		}
	}

	protected void Awake()
	{
		if (progressBar == null)
		{
			throw new System.Exception("progressBar Image must be set in the inspector");
		}
		_progressBarRect = progressBar.GetComponent<RectTransform>();
		_width = _progressBarRect.rect.width;
		_height = _progressBarRect.rect.height;
	}

	public Vector2 GetPositionAtT(float t)
	{
		Rect parentWorldRect = _progressBarRect.GetWorldRect();
		return new Vector2(parentWorldRect.xMin, parentWorldRect.center.y) + (Vector2)(_progressBarRect.localToWorldMatrix.MultiplyVector(new Vector3(_width, 0f)) * t);
	}
}
