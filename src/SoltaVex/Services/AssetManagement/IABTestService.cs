using System;
using System.Collections;

namespace SoltaVex.Services.AssetManagement
{
	/// <summary>
	/// Supplies A/B test versions of assets: an asset a test replaces is loaded from the test,
	/// and a test can change fields of any asset through a JSON diff.
	/// </summary>
	public interface IABTestService
	{
		T LoadFromABTest<T>(string assetName) where T : UnityEngine.Object;

		IEnumerator LoadFromABTestAsync<T>(string assetName, Action<T> onComplete) where T : UnityEngine.Object;

		void ApplyJSONDiff(UnityEngine.Object asset, string assetName);
	}
}
