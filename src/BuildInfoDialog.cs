/*
 * Shows build metadata from ManifestInfoHelper when Show is called, writing each value into its
 * own labelled text field. Branch and commit go on the line below their label, while the other
 * values share a line with theirs.
 */
using TMPro;
using UnityEngine;

public class BuildInfoDialog : DialogBase
{
    [SerializeField] TextMeshProUGUI _scmBranch;
    [SerializeField] TextMeshProUGUI _scmCommitId;
    [SerializeField] TextMeshProUGUI _buildNumber;
    [SerializeField] TextMeshProUGUI _cloudBuildTarget;
    [SerializeField] TextMeshProUGUI _environment;

    public void Show()
    {
        _scmBranch.text = $"scmBranch : \n{ManifestInfoHelper.scmBranch}";
        _scmCommitId.text = $"scmCommitID : \n{ManifestInfoHelper.scmCommit}";
        _buildNumber.text = $"Build Number : {ManifestInfoHelper.buildNumber}";
        _cloudBuildTarget.text = $"Cloud Build Target : {ManifestInfoHelper.cloudBuildTargetName}";
        _environment.text = $"Environment : {ManifestInfoHelper.environment}";
    }
}
