/// <summary>
/// The build's identity for support and build-info screens: the manifest values and the backend
/// environment the build was made for (DEV, STAGE or PROD).
/// </summary>
public static class ManifestInfoHelper
{
    public static string scmBranch
    {
        get { return ManifestInfo.data.scmBranch; }
    }

    public static string scmCommit
    {
        get { return ManifestInfo.data.scmCommitId; }
    }

    public static string buildNumber
    {
        get { return ManifestInfo.data.buildNumber; }
    }

    public static string cloudBuildTargetName
    {
        get { return ManifestInfo.data.cloudBuildTargetName; }
    }

    /// <summary>
    /// Which of the STAGE servers a STAGE build talks to.
    /// </summary>
    public static int stageServerIndex
    {
        get { return ManifestInfo.data.stageServerIndex; }
    }

    public static string environment
    {
        get
        {
            if (PlatformUtility.isDev)
            {
                return "DEV";
            }
            if (PlatformUtility.isStage)
            {
                return "STAGE";
            }
            if (PlatformUtility.isProd)
            {
                return "PROD";
            }
            return string.Empty;
        }
    }
}
