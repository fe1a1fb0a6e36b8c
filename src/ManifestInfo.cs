using System;
using UnityEngine;

/// <summary>
/// The build manifest the cloud build puts into Resources as "UnityCloudBuildManifest.json":
/// the branch and commit built, the build number and the build target. It is read once; a build
/// made without one leaves every value empty.
/// </summary>
public static class ManifestInfo
{
    public const string MANIFEST_RESOURCE = "UnityCloudBuildManifest.json";

    [Serializable]
    public class ManifestData
    {
        public string scmCommitId = string.Empty;
        public string scmBranch = string.Empty;
        public string buildNumber = string.Empty;
        public string cloudBuildTargetName = string.Empty;
        public int stageServerIndex;
    }

    private static ManifestData _data;

    /// <summary>
    /// Raised once the manifest has been read.
    /// </summary>
    public static event Action onManifestLoaded;

    public static bool isLoaded
    {
        get { return _data != null; }
    }

    public static ManifestData data
    {
        get
        {
            if (_data == null)
            {
                Load();
            }
            return _data;
        }
    }

    public static void Load()
    {
        TextAsset manifest = Resources.Load<TextAsset>(MANIFEST_RESOURCE);
        if (manifest != null)
        {
            _data = JsonUtility.FromJson<ManifestData>(manifest.text);
        }
        if (_data == null)
        {
            _data = new ManifestData();
        }

        Action handler = onManifestLoaded;
        if (handler != null)
        {
            handler();
        }
    }
}
