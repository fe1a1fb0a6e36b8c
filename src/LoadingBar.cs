/*
 * Shows download progress as an image fill, a rounded percentage and a downloaded/total megabyte
 * line. Initialize stores the total and resets the display to empty. SetFileProgress turns a byte
 * count into a 0–1 fraction and passes it to SetProgressBar, which also clears the alternate text
 * unless it is given some.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingBar : MonoBehaviour
{
	[SerializeField]
	private Image _loadingImage;

	[SerializeField]
	private TextMeshProUGUI _loadingPercentageText;

	[SerializeField]
	private TextMeshProUGUI _fileProgressText;

	[SerializeField]
	private TextMeshProUGUI _altText;

	private long _currentFileSize;

	private long _totalFileSize;

	[SerializeField]
	private string _percentFormat = "{0}%";

	[SerializeField]
	private string _fileProgressFormat = "{0}/{1} MB";

	private string _totalFileSizeFormatted = string.Empty;

	public void Initialize(long totalFileSizeToDownload)
	{
		_currentFileSize = 0L;
		_totalFileSize = totalFileSizeToDownload;
		_totalFileSizeFormatted = FormattingUtilities.BytesToMegabytes(_totalFileSize);
		SetFileProgressEmpty();
	}

	public void SetFileProgressFull()
	{
		// With a zero total, 1 is passed instead, and SetFileProgress then uses it directly as a
		// full fraction.
		SetFileProgress((_totalFileSize != 0L) ? _totalFileSize : 1);
	}

	public void SetFileProgressEmpty()
	{
		SetFileProgress(0L);
	}

	public void SetFileProgress(long currentFileSizeDownloaded)
	{
		_currentFileSize = currentFileSizeDownloaded;
		// When the total is zero, the raw byte count is used as the fraction as it stands.
		float percentLoaded = _currentFileSize;
		if (_totalFileSize != 0)
		{
			percentLoaded = Convert.ToSingle(_currentFileSize) / Convert.ToSingle(_totalFileSize);
		}
		SetProgressBar(percentLoaded);
		// The megabyte line is shown only when a total is known.
		_fileProgressText.gameObject.SetActive(_totalFileSize != 0);
		_fileProgressText.text = string.Format(_fileProgressFormat, FormattingUtilities.BytesToMegabytes(_currentFileSize), _totalFileSizeFormatted);
	}

	public void SetProgressBar(float floatAmount)
	{
		SetProgressBar(floatAmount, string.Empty);
	}

	public void SetProgressBar(float floatAmount, string progressText)
	{
		_loadingImage.fillAmount = floatAmount;
		// For example, 0.4567 becomes 45.67 and rounds to 46; values outside 0–1 show as 0 or 100.
		int iAmount = Mathf.RoundToInt(Mathf.Clamp(floatAmount * 100f, 0f, 100f));
		_loadingPercentageText.text = string.Format(_percentFormat, iAmount);
		_altText.text = progressText;
	}
}
