/*
 * Creatable mobile settings asset; its default file name matches the path main loads.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BackendSettings_Mobile", menuName = "Settings/Backend/Mobile", order = 1)]
public class BackendServiceCallConfigurationMobile : BackendServiceCallConfigurationBase
{
}
