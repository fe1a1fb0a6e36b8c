/*
 * Receives "credits" data from backend calls and grants it to the player through a dialog.
 * Initialize builds the key-to-Type lookup, starts a polling coroutine and registers the handler;
 * OnDestroy unregisters it. QueueCreditsFromJSON skips ids that are already queued, in progress or
 * claimed, parses each remaining entry into credits sorted by priority, and queues it. The
 * coroutine hands each entry to SequenceService, which opens a dialog, marks the id claimed, gives
 * the valid credits and ends the sequence when the dialog closes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SoltaVex.Core;
using SoltaVex.Services.AssetManagement;
using UnityEngine;
using UnityEngine.Serialization;

public class CreditService : ServiceBase
{
	[SerializeField]
	List<CreditTypeLookup> _creditTypes;
	/// <summary>
	/// Built once in Initialize from _creditTypes and read by MakeCreditsFromJSON.
	/// </summary>
	Dictionary<string, System.Type> _creditTypeLookup;

	[SerializeField]
	List<SourcePrefabOverride> _sourcePrefabOverrides = new List<SourcePrefabOverride>();



	List<CreditEntry> _creditQueue = new List<CreditEntry>();
	/// <summary>
	/// Entries sit here from dequeue until their credits are given, so duplicate checks still see
	/// them.
	/// </summary>
	List<CreditEntry> _processingCredits = new List<CreditEntry>();

	public override void Initialize()
	{
		CreateLookupTable();
		StartCoroutine(RewardCreditsLoop());
		BackendServiceCallManager.instance.AddAuxiliaryDataHandler("credits", QueueCreditsFromJSON);
	}

	protected override void OnDestroy()
	{
		BackendServiceCallManager.instance.RemoveAuxiliaryDataHandler("credits");
	}

	void CreateLookupTable()
	{
		_creditTypeLookup = new Dictionary<string, System.Type>(_creditTypes.Count);

		foreach (var entry in _creditTypes)
		{
			// A duplicate key in the serialized list throws and stops Initialize before the
			// coroutine starts.
			_creditTypeLookup.Add(entry.key, entry.type.type);
		}
	}

	IEnumerator RewardCreditsLoop()
	{
		while (true)
		{
			// Drains every pending entry in one frame, in arrival order.
			while (_creditQueue.Count > 0)
			{
				var creditToProcess = _creditQueue[0];
				_creditQueue.RemoveAt(0);
				_processingCredits.Add(creditToProcess);
				SequenceService.instance.QueueSequence(GetShowDialogSequence(creditToProcess));
			}
			yield return null;
		}
	}

	SequenceStartCallback GetShowDialogSequence(CreditEntry creditEntry)
	{
		// end runs only when the dialog closes, so the next credit sequence waits for this one.
		return new SequenceStartCallback((end) => {
			System.Action<BaseCreditDialog> resultCallback = (BaseCreditDialog dlg) => {
				System.Action<DialogBase> nestedResultCallback = null;
				nestedResultCallback = (DialogBase dialog) => {
					// The handler removes itself; declaring it as null first lets the lambda refer
					// to itself.
					dialog.onClosed -= nestedResultCallback;
					end();
				};
				dlg.onClosed += nestedResultCallback;
				UserData.current.AddClaimedCreditID(creditEntry.id);

				// Validity is checked now, and credits are given in priority order; invalid ones
				// are neither given nor shown.
				foreach (var credit in creditEntry.credits.Where((x) => x.isValid))
                {
					credit.Give(UserData.current);
					creditEntry.given.Add(credit);
                }

				_processingCredits.Remove(creditEntry);
				// The dialog still opens when no credit was valid.
				dlg.Show(creditEntry.given, creditEntry.message);
			};

			var overridePrefab = GetPrefabOverride(creditEntry.source);
			if (overridePrefab != null)
			{
				ScreenManager.instance.ShowDialogSync(overridePrefab, true, false, resultCallback, -1);
			}
			else
			{
				ScreenManager.instance.ShowDialogAsync("CreditDialog", true, false, resultCallback, -1);
			}
		});
	}

	GameObject GetPrefabOverride(string source)
	{
		// The first override whose key equals the source wins; without one, the default dialog is
		// loaded asynchronously.
		var entry = _sourcePrefabOverrides.Find((element) => { return element.sourceKey == source; });
		return (entry != null) ? entry.prefab : null;
	}

	[System.Serializable]
	public class CreditTypeLookup
	{
		public string key
		{
			get
			{
				return _key;
			}
		}

		public TypeReference type
		{
			get
			{
				return _type;
			}
		}

		[SerializeField, TypeReferenceFilter(typeof(Credit)), FormerlySerializedAs("type")]
		TypeReference _type;

		[SerializeField, FormerlySerializedAs("key")]
		string _key = string.Empty;
	}

	[System.Serializable]
	class SourcePrefabOverride
	{
		public string sourceKey
		{
			get
			{
				return _sourceKey;
			}
		}

		public GameObject prefab
		{
			get
			{
				return _prefab.asset;
			}
		}

		[SerializeField, WeakReference]
		AssetReferencePrefab _prefab;

		[SerializeField]
		string _sourceKey = string.Empty;
	}

	class CreditEntry
	{
		public string id;
		public List<Credit> credits;
		public HashSet<Credit> given;
		public string message;
		public string source;
	}

	public void QueueCreditsFromJSON(SoltaVex.ThirdParty.LitJson.JsonData data)
	{
		if (data.Count == 0)
		{
			return;
		}

		foreach (var key in data.Keys)
		{
			// For example, an id already in _processingCredits or in claimedCreditIDs is skipped.
			bool isDuplicate = 
				_creditQueue.Concat(_processingCredits).Any((x) => x.id == key) ||
				UserData.current.claimedCreditIDs.Contains(key);

			if (isDuplicate) 
			{
				continue;
			}
			var message = string.Empty;
			// A missing or non-string message or source leaves an empty string.
			try
			{
				message = (string)data[key]["message"];
			}
			catch { }

			var source = string.Empty;
			try
			{
				source = (string)data[key]["source"];
			}
			catch {}


			CreditEntry creditEntry = new CreditEntry{
				id = key,
				credits = MakeCreditsFromJSON(data[key]["creditItems"], source),
				given = new HashSet<Credit>(),
				message = message,
				source = source
			};

			// Entries with no parsed credits are dropped without being claimed, so the same id can
			// arrive again later.
			if (creditEntry.credits.Count > 0)
			{
				// Ascending sort: hash coins (1) come before cards (6).
				creditEntry.credits.Sort(CreditComparer);
				_creditQueue.Add(creditEntry);
			}
		}
	}

	int CreditComparer(Credit a, Credit b)
	{
		return a.priority.CompareTo(b.priority);
	}

	List<Credit> MakeCreditsFromJSON(SoltaVex.ThirdParty.LitJson.JsonData data, string source)
	{
		try
		{
			if (data == null)
			{
				return new List<Credit>();
			}

			var returnList = new List<Credit>();
			// Keys without a registered type are ignored; an array produces one credit per
			// element.
			foreach (var key in data.Keys)
			{
				if (_creditTypeLookup.ContainsKey(key))
				{
					if (data[key].IsArray)
					{
						foreach (SoltaVex.ThirdParty.LitJson.JsonData jsonDataArrayElement in data[key])
						{
							var creditToAdd = Credit.Create(_creditTypeLookup[key], jsonDataArrayElement, source);
							returnList.Add(creditToAdd);
						}
					}
					else
					{
						var creditToAdd = Credit.Create(_creditTypeLookup[key], data[key], source);
						returnList.Add(creditToAdd);
					}
				}
			}

			return returnList;
		}
		catch (System.Exception e)
		{
			SoltaVex.Core.Debug.LogErrorFormat("Caught exception parsing credit JSON:\n{0}", e);
		}

		return new List<Credit>();
	}
}
