/*
 * ScriptableObject that holds build-wide constants and two serialized data paths hidden from the
 * inspector. PLATFORM is spliced into both asset sources' bundle paths. CONFIG_NAME is static and
 * shared by the whole process: it falls back to DEFAULT_CONFIG_NAME until SetConfigName replaces
 * it.
 */
using System;
using UnityEngine;

namespace SoltaVex.Services.AssetManagement
{
	[Serializable]
	public class BuildConfig : ScriptableObject
	{
		// //////////////////////////////////////////////////////////////// //
		// Static Constants                                                 //
		// //////////////////////////////////////////////////////////////// //
		// WARNING: changes to these constants but be updated on the server too.

		public const string PLATFORM = "Android";
		public const string ENVIRONMENT = "PROD";
		public const string BUNDLE_FOLDER = "AssetBundles";
		public const string DEFAULT_CONFIG_NAME = "BuildConfig";


		// //////////////////////////////////////////////////////////////// //
		// Members                                                          //
		// //////////////////////////////////////////////////////////////// //
		private static string _configNameOverride = string.Empty;

		/// <summary>
		/// Hidden in the inspector but still serialized; only _assetManagerDataPath has a public
		/// getter.
		/// </summary>
		[SerializeField, HideInInspector]
		private string _assetManagerDataPathDev = string.Empty;
		[SerializeField, HideInInspector]
		private string _assetManagerDataPath = string.Empty;


		// //////////////////////////////////////////////////////////////// //
		// Properties                                                       //
		// //////////////////////////////////////////////////////////////// //
		public string AssetManagerDataPath { get { return _assetManagerDataPath; } }

		/// <summary>
		/// Writes the default into the override on first read. Passing null or empty to
		/// SetConfigName makes the next read return 'BuildConfig' again.
		/// </summary>
		public static string CONFIG_NAME 
		{ 
			get 
			{
				if(string.IsNullOrEmpty(_configNameOverride))
				{
					_configNameOverride = DEFAULT_CONFIG_NAME;
				}

				return _configNameOverride; 
			} 
		}

		public static void SetConfigName(string newConfigName)
		{
			_configNameOverride = newConfigName;
		}
	}
}
