/*
 * A ScriptableObject asset describing one language: the Unity SystemLanguage it maps to, and
 * whether LocalizationLibrary may return empty strings in place of the missing-localization
 * marker.
 */
using System;
using UnityEngine;

namespace SoltaVex.Services.Localization
{
    [System.Serializable]
    public class LocalizationLanguage : ScriptableObject
    {
        [SerializeField]
        [Tooltip("If left unchecked, \"\" will be replaced with \"MISSING LOCALIZATION\"")]
        private bool _allowEmptyStrings;

        [SerializeField]
        [Tooltip("The Unity SystemLanguage for this language.")]
        private SystemLanguage _systemLanguage;

        public bool allowEmptyStrings
        {
            get { return _allowEmptyStrings; }
        }
        public SystemLanguage systemLanguage
        {
            get { return _systemLanguage;}
        }


    }
}
