using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;

using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;

/// <summary>
/// Abstract representation of a list of UnityEngine.Object (e.g. Prefab) that can be preloaded via AssetManagement
/// and retrieved/instantiated via AssetLibrary.
/// </summary>
/// <typeparam name="AssetReferenceType">The AssetReference type used in the list.</typeparam>
/// <typeparam name="DataType">The data type represented by the asset (e.g. typeof(Prefab)).</typeparam>
public abstract class PreloadableDataList<AssetReferenceType, DataType> : ScriptableObject 
	where AssetReferenceType : AssetReference<DataType> 
	where DataType : ScriptableObject
{
	/// <summary>
	/// Runtime only. Every preload rebuilds these lists, and a sublist counts as done once it is
	/// empty.
	/// </summary>
	[System.NonSerialized] List<List<AssetReferenceType>> _sublists;

	/// <summary>
	/// Abstract method that returns the list of AssetReferences to preload.
	/// </summary>
	/// <returns>The asset reference list.</returns>
	protected abstract List<AssetReferenceType> GetAssetReferenceList();

	/// <summary>
	/// Abstract method that returns the number of (concurrent requests) to sub-divide a bundle into.
	/// </summary>
	/// <returns>The sublist count.</returns>
	protected abstract int GetSublistCount();

	public Coroutine Preload()
	{
		return TaskManager.CreateTask(PreloadCoroutine()).Start();
	}

	/// <summary>
	/// Asyncronously loads the data located at each AssetReference. Creates sublists of the
	/// AssetReferences to allow multiple concurrent asset requests.
	/// </summary>
	IEnumerator PreloadCoroutine()
	{
		int count = 0;
		_sublists = new List<List<AssetReferenceType>>();

		// Must be above zero, or the modulo below divides by zero for a non-empty list. It must
		// also return the same value while loading, because SublistsAreEmpty indexes by it.
		int sublistCount = GetSublistCount();

		for(int i = 0; i < sublistCount; i++)
		{
			List<AssetReferenceType> sublist = new List<AssetReferenceType>();
			_sublists.Add(sublist);
		}

		List<AssetReferenceType> dataList = GetAssetReferenceList();

		foreach(AssetReferenceType dataReference in dataList)
		{
			// Round robin: 7 references over 3 sublists give sizes 3, 2 and 2.
			int sublistIndex = count % sublistCount;
			
			List<AssetReferenceType> sublist = _sublists[sublistIndex];
			sublist.Add(dataReference);

			count++;
		}

        for (int i = 0; i < sublistCount; i++)
        {
            List<AssetReferenceType> sublist = _sublists[i];
            TaskManager.CreateTask(PreloadSublistCoroutine(sublist)).Start();
        }
       
		// Each sublist clears itself only after its last load, so this waits for every load.
		yield return new WaitUntil(SublistsAreEmpty);
	}

	/// <summary>
	/// Determines whether the sublists are empty.
	/// </summary>
	bool SublistsAreEmpty()
	{
		bool sublistsAreEmpty = true;
		int sublistCount = GetSublistCount();

		for(int i = 0; i < sublistCount; i++)
		{
			List<AssetReferenceType> sublist = _sublists[i];
			if(sublist.Count > 0)
			{
				sublistsAreEmpty = false;
				break;
			}
		}

		return sublistsAreEmpty;
	}

	/// <summary>
	/// Loads each AssetReference in a given sublist asynchronously, then clears the sublist.
	/// </summary>
	/// <param name="sublist">Sublist.</param>
	IEnumerator PreloadSublistCoroutine(List<AssetReferenceType> sublist)
	{
		foreach(AssetReferenceType reference in sublist)
		{
			yield return reference.LoadAsyncCoroutine();
		}

		sublist.Clear();
	}
}
