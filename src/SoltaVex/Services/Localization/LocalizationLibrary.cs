/*
 * A ScriptableObject asset that maps GUID strings to localized text for one LocalizationLanguage.
 * Its indexer resolves a GUID through the serialized lookup, and substitutes LocalizableString
 * marker values for a null GUID and, unless the language allows empty strings, for missing or
 * empty entries.
 */
using System;
using UnityEngine;
using SoltaVex.Core;

namespace SoltaVex.Services.Localization
{
    public class LocalizationLibrary : ScriptableObject
    {
        [SerializeField, HideInInspector]
        private LocalizationLookup _lookUp;

        [SerializeField, HideInInspector]
        private LocalizationLanguage _language;

        /// <summary>
        /// A null GUID gives the missing-GUID marker. A found, non-empty entry is returned as is. A
        /// missing key or an empty entry gives the missing-localization marker, or an empty string
        /// when language.allowEmptyStrings is set.
        /// </summary>
        public string this[string guid]
        {
            get
            {
                string value = System.String.Empty;

                if (guid != null)
                {
                    bool couldGetFromLookUp = _lookUp.TryGetValue(guid, out value);
                    value = value ?? System.String.Empty;
                    bool foundWasEmpty = System.String.IsNullOrEmpty(value);

                    bool canUseValue = couldGetFromLookUp && !foundWasEmpty;

                    if (!canUseValue && !language.allowEmptyStrings)
                    {
                        value = LocalizableString.DEFAULT_VALUE_IF_LOCALIZATION_IS_MISSING;
                    }
                }
                else
                {
                    value = LocalizableString.DEFAULT_VALUE_IF_GUID_IS_MISSING;
                }

                return value;
            }
        }

        public LocalizationLanguage language
        {
            get { return _language; }
        }

        [System.Serializable]
        public class LocalizationLookup : SerializableDictionary<string, string>
        {
        }
    }

}
