/*
 * Creatable FBGR settings asset; adds nothing to the base class.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BackendSettings_FBGR", menuName = "Settings/Backend/FBGR", order = 2)]
public class BackendServiceCallConfigurationFBGR : BackendServiceCallConfigurationBase
{
}
