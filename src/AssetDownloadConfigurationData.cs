/*
 * Keeps a list of bundle names, each with a load-on-init flag, and lets a caller enumerate the
 * flagged ones.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Settings/Asset Download")]
public class AssetDownloadConfigurationData : ScriptableObject
{
	[Serializable]
	private class AssetDownloadOptions
	{
		[SerializeField]
		private bool _loadOnInit;

		[SerializeField]
		private string _bundleName = string.Empty;

		public string bundleName => _bundleName;

		public bool loadOnInit => _loadOnInit;
	}

	[SerializeField]
	private List<AssetDownloadOptions> _downloads = new List<AssetDownloadOptions>();

	/// <summary>
	/// Lazily yields, in list order, the names of entries flagged loadOnInit, so a name listed
	/// twice is yielded twice.
	/// </summary>
	public IEnumerable<string> GetBundlesToLoad()
	{
		foreach (AssetDownloadOptions download in _downloads)
		{
			if (download.loadOnInit)
			{
				yield return download.bundleName;
			}
		}
	}
}
