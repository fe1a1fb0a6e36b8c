/*
 * Process-wide holder for the active LocalizationLibrary. Init must run before Instance is used;
 * it stores the LocalizationMetaData and starts with no library. SetLibrary swaps the library and
 * notifies onLocalizationChanged subscribers, and GetLocalized forwards GUID lookups to the
 * library's indexer.
 */
using System;

namespace SoltaVex.Services.Localization
{
    public class LocalizationManager
    {
        public delegate void LocalizationChanged(LocalizationLibrary library);
        public event LocalizationChanged onLocalizationChanged;

        // Singleton pattern
        private static LocalizationManager _instance;
        /// <summary>
        /// Never creates the manager itself: until Init has run, every access throws.
        /// </summary>
        public static LocalizationManager Instance
        {
            get
            {
                if(_instance == null)
                {
                    throw new System.NullReferenceException("[LocalizationManager] An attempt to access runtime Locaization was made before calling LocalizationManager.Init");
                }

                return _instance;
            }
        }

        private LocalizationManager()
        {
        }

        /// <summary>
        /// Each call builds a fresh manager, so a repeated Init drops the current library and every
        /// onLocalizationChanged subscriber attached to the previous instance.
        /// </summary>
        public static void Init(LocalizationMetaData data)
        {
            _instance = new LocalizationManager();
            _instance._metaData = data;
        }

        // Public read-only accessor
        private LocalizationMetaData _metaData;
        public LocalizationMetaData metaData
        {
            get { return _metaData; }
        }

        private LocalizationLibrary _currentLibrary;
        public LocalizationLibrary currentLibrary
        {
            get
            {
                if(_currentLibrary != null)
                {
                    return _currentLibrary;
                }

                return null;
            }
        }



        /// <summary>
        /// Only a different reference triggers the event, so setting the same library twice
        /// notifies once. Passing null clears the library and still notifies, with null as the
        /// argument.
        /// </summary>
        public void SetLibrary(LocalizationLibrary library)
        {
            if (library != _currentLibrary)
            {
                _currentLibrary = library;

                if (onLocalizationChanged != null)
                {
                    onLocalizationChanged(_currentLibrary);
                }
            }
        }

        public LocalizationLanguage currentLanguage
        {
            get
            {
                if (_currentLibrary != null)
                {
                    return _currentLibrary.language;
                }
                return null;
            }
        }
        
        /// <summary>
        /// Throws when SetLibrary has not supplied a library yet. Otherwise the library's indexer
        /// decides what a null, missing or empty entry returns.
        /// </summary>
        public string GetLocalized(string guid)
        {
            if(_currentLibrary != null)
            {
                return _currentLibrary[guid];
            }

            throw new System.NullReferenceException("[LocalizationManager] Attempt to get localized string when no LocalizationLibrary has been set!");
        }
    }

}
