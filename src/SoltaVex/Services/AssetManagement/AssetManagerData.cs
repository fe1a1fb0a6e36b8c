/*
 * ScriptableObject that holds the configured bundle generators and asset sources as serialized
 * lists, plus a checklist mapping generators to sources. The getters return the live lists, so
 * changes made through them are kept.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace SoltaVex.Services.AssetManagement
{
	[Serializable]
	public class AssetManagerData : ScriptableObject
	{
		[SerializeField]
		private List<AssetBundleGeneratorBase> _generators = new List<AssetBundleGeneratorBase>();
		public List<AssetBundleGeneratorBase> generators { get { return _generators; } }

		[SerializeField]
		private List<AssetSourceBase> _sources = new List<AssetSourceBase>();
		public List<AssetSourceBase> sources { get { return _sources; } }

        public AssetSourceChecklist checklist = new AssetSourceChecklist();
	}
}
