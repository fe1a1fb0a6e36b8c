/*
 * Reads the locally saved store file, checks its signature and rebuilds the root GSObject with
 * JSONParser. The signature is an HMAC-SHA1, in Base64, of the sorted leaf values under
 * user.userData, leaving out the per-save ~type and ~guid keys. The file passes when that hash, or
 * the one that also leaves out ~refGuid keys, equals user.signature. Results reach the callback
 * synchronously: a missing file gives neither object nor error, a mismatch gives SaveTampered, and
 * any exception gives LoadFailed.
 */
using System;
using UnityEngine;
using System.IO;
using SoltaVex.ThirdParty.LitJson;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;

namespace SoltaVex.GenericStore
{
	public class LegacyLocalStoreService
	{
		string _dataPath;

		public LegacyLocalStoreService (string dataPath = null) {
			// A null or empty dataPath falls back to Unity's persistentDataPath.
			string basePath = string.IsNullOrEmpty (dataPath) ? Application.persistentDataPath : dataPath;
			_dataPath = Path.Combine(basePath, "localDataStore.json");
		}

		public bool isRemote { get { return false; } }

		public void Load(Action<GSObject, GSError> onComplete) {
			GSObject gsObject = null;
			GSError error = null;
			try {
				if (File.Exists (_dataPath)) {
					JsonData json = JsonMapper.ToObject (File.ReadAllText (_dataPath));

					// Both variants are computed, so a signature made with or without ~refGuid
					// values is accepted.
					string userHash = GenerateUserHash (json ["user"] ["userData"], false);
					string userHashSkipRefGuid = GenerateUserHash (json ["user"] ["userData"], true);
					string savedHash = json ["user"] ["signature"].GetString ();

					if (userHash.CompareTo (savedHash) != 0 && userHashSkipRefGuid.CompareTo (savedHash) != 0) {
						gsObject = null;
						error = new GSError (GSErrorType.SaveTampered, "Local save file has been tampered with.");
					} else {
						// Only the userData subtree is signed, but the whole document is handed to
						// the parser.
						gsObject = new JSONParser ().RootDeserialize<JsonData> (json);
					}
				}
			} catch (Exception e) {
				// Any exception from reading, parsing, hashing or deserializing ends here;
				// gsObject stays null and the message carries the exception text.
				error = new GSError (GSErrorType.LoadFailed,
					"Could not load from local storage:\n" + e);

			}

			if (onComplete != null) {
				onComplete (gsObject, error);
			}
		}

		/// <summary>
		/// Sorting makes the hash independent of key and array order, e.g. leaves "b", "a" and "3"
		/// are joined as "3ab".
		/// </summary>
		string GenerateUserHash(JsonData json, bool skipRefGuids) {
			List<string> values = new List<string> ();
			StringifyJsonValues (json, values, skipRefGuids);
			values.Sort ();
			StringBuilder stringBuilder = new StringBuilder ();
			values.ForEach (value => stringBuilder.Append (value));
			
			return ComputeHash (stringBuilder.ToString ());
		}

		string ComputeHash(string value) {
			ASCIIEncoding encoding = new ASCIIEncoding ();
			// The HMAC key is a fixed ASCII string, so identical userData always gives the same
			// signature.
			byte[] keyBytes = encoding.GetBytes ("SIGNATURE_KEY_PLACEHOLDER");
			byte[] valueBytes = encoding.GetBytes (value);
			using (var hmacsha1 = new HMACSHA1(keyBytes))
			{
				byte[] hash = hmacsha1.ComputeHash(valueBytes);
				return Convert.ToBase64String(hash);
			}
		}

		/// <summary>
		/// Collects leaf values depth-first; keys themselves are never added, and null or None
		/// nodes add nothing.
		/// </summary>
		void StringifyJsonValues(JsonData json, List<string> list, bool skipRefGuids) {
			if (json == null) {
				return;
			}

			switch (json.GetJsonType ()) {
			case JsonType.None:
				break;
			case JsonType.Object:
				foreach (string key in json.Keys) {
					if (key == "~type" || key == "~guid" || (skipRefGuids && key == "~refGuid")) {
						continue;
					}
					JsonData data = json [key];
					
					StringifyJsonValues (data, list, skipRefGuids);
				}
				break;
			case JsonType.Array:
				for (int i = 0; i < json.Count; i++) {
					StringifyJsonValues (json [i], list, skipRefGuids);
				}
				break;
			case JsonType.String:
				list.Add (json.GetString ());
				break;
			case JsonType.Natural:
				list.Add (json.GetNatural ().ToString ());
				break;
			case JsonType.Real:
				list.Add (json.GetReal ().ToString ());
				break;
			case JsonType.Boolean:
				list.Add (json.GetBoolean ().ToString ());
				break;
			}
		}
	}
}
