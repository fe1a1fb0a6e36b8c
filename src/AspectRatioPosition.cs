/*
 * On start, sets this UI element's anchored position from the first entry whose aspect ratio is
 * within 0.001 of the screen's, and leaves the position unchanged if no entry matches.
 */
using UnityEngine;

public class AspectRatioPosition : MonoBehaviour
{
	[SerializeField]
	private AspectRatioPositionData[] _aspectRatioPositions;

	private Vector2? GetAspectRatioPosition(int width, int height)
	{
		float epsilon = 0.001f;
		float aspect = (float)width / (float)height;
		for (int i = 0; i < _aspectRatioPositions.Length; i++)
		{
			// For example, a 1920x1080 screen gives 1.7778, which matches an entry of 1.778.
			if (Mathf.Abs(_aspectRatioPositions[i].aspect - aspect) < epsilon)
			{
				return _aspectRatioPositions[i].anchoredPosition;
			}
		}
		return null;
	}

	private void Start()
	{
		RectTransform rect = transform as RectTransform;
		Vector2? aspectRatioPos = GetAspectRatioPosition(Screen.width, Screen.height);
		if (aspectRatioPos.HasValue)
		{
			rect.anchoredPosition = aspectRatioPos.Value;
		}
	}
}
