/*
 * Creatable Steam settings asset; inherits every field and lookup from the base.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "BackendSettings_Steam", menuName = "Settings/Backend/Steam", order = 3)]
public class BackendServiceCallConfigurationSteam : BackendServiceCallConfigurationBase
{
}
