using System;
using UnityEngine;

namespace SoltaVex.Services.Localization
{
    [Serializable]
    public class LocalizableString
    {
        // //////////////////////////////////////////////////////////////// //
        // Static Constants                                                 //
        // //////////////////////////////////////////////////////////////// //
        public static string DEFAULT_VALUE_IF_LOCALIZATION_IS_MISSING = "MISSING LOCALIZATION";
        public static string DEFAULT_VALUE_IF_GUID_IS_MISSING = "MISSING GUID";


        // //////////////////////////////////////////////////////////////// //
        // Members
        // //////////////////////////////////////////////////////////////// //
        [SerializeField]
        private string _guid;


        // //////////////////////////////////////////////////////////////// //
        // Properties
        // //////////////////////////////////////////////////////////////// //
        public string guid { get { return _guid; } }


        // //////////////////////////////////////////////////////////////// //
        // Methods
        // //////////////////////////////////////////////////////////////// //
        public void Reset()
        {
            _guid = string.Empty;
        }

        public static implicit operator string(LocalizableString localizable)
        {
            return localizable == null ? DEFAULT_VALUE_IF_LOCALIZATION_IS_MISSING : localizable.GetLocalized();	// there is no point in returning out a dirty string, because no localization will ever be achieved without the instance's member and type/editor pipelines.
        }

        public override string ToString()
        {
            return ((string)this);
        }

        private string TransformString(string input)
        {
            return input.Replace("\\n", "\n");
        }

        public string GetLocalized()
        {
            string result = string.Empty;
#if UNITY_EDITOR
			if(!UnityEditor.EditorApplication.isPlaying)
			{
				result = EditorModeLocalizationManager.Instance.GetLocalized(guid);
			}
			else
#endif			
            result = LocalizationManager.Instance.GetLocalized(guid);

            return TransformString(result);
        }

        public string FormatLocalized(params object[] args)
        {
            string raw = (string)this;
            raw = TransformString(raw);
            return string.Format(raw, args);
        }
    }
}
