using UnityEngine;
using System.Collections.Generic;
using System;
using SoltaVex.Core;

namespace SoltaVex.Services.AssetManagement
{
	[Serializable]
	public class AssetSourceChecklist : UnitySerializableDictionary<AssetBundleGeneratorBase, AssetSourceBase>
	{
		// //////////////////////////////////////////////////////////////// //
		// Implicit Converters                                              //
		// //////////////////////////////////////////////////////////////// //
		public static implicit operator Dictionary<AssetBundleGeneratorBase, AssetSourceBase>(AssetSourceChecklist list)
		{
			return list.dictionary;
		}

		public static implicit operator AssetSourceChecklist(Dictionary<AssetBundleGeneratorBase, AssetSourceBase> dictionary)
		{
			AssetSourceChecklist result = new AssetSourceChecklist();

			result.dictionary = dictionary;
			return result;
		}

		#if UNITY_EDITOR
		// //////////////////////////////////////////////////////////////// //
		// Overridden Methods                                               //
		// //////////////////////////////////////////////////////////////// //
		protected override void RevertConversionToPairList(List<UnitySerializableKeyValuePair<AssetBundleGeneratorBase, AssetSourceBase> > rHandPairs, Dictionary<AssetBundleGeneratorBase, AssetSourceBase> original)
		{
			base.RevertConversionToPairList(rHandPairs, original);
			for (int i = rHandPairs.Count - 1; i >= 0; --i)
			{
                if(rHandPairs[i].key == null)
                {
                    continue;
                }
#if UNITY_2018_3_OR_NEWER
#else
				if (UnityEditor.EditorApplication.isUpdating || UnityEditor.EditorApplication.isCompiling || UnityEditor.EditorApplication.isPlayingOrWillChangePlaymode)
#endif
                {
#if UNITY_2018_3_OR_NEWER
                    bool inPreviewMode = UnityEditor.SceneManagement.PrefabStageUtility.GetCurrentPrefabStage() != null;
					if (UnityEditor.EditorApplication.isUpdating || UnityEditor.EditorApplication.isCompiling || inPreviewMode)
#endif
                    {
                        continue;
                    }
                }

				if (!UnityEditor.AssetDatabase.Contains(rHandPairs[i].key))
				{
					rHandPairs.RemoveAt(i);
				}
			}
		}
		#endif
	}
}
