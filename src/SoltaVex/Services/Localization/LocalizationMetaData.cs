/*
 * A ScriptableObject asset holding a serialized list of strings exposed as libraries, plus a
 * FILENAME constant; LocalizationManager.Init stores one as metaData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.Services.Localization
{
    [Serializable]
    public class LocalizationMetaData : ScriptableObject
    {
        public const string FILENAME = "LocalizationMetaData.asset";

        [SerializeField]
        private List<string> _libraries;
        public List<string> libraries
        {
            get { return _libraries; }
        }

    }
}
