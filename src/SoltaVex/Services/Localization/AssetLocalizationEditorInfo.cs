/*
 * Empty ScriptableObject type with no fields or behaviour of its own.
 */
using UnityEngine;

namespace SoltaVex.Services.Localization
{
    public class AssetLocalizationEditorInfo : ScriptableObject
    {
    }
}
