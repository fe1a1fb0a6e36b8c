using UnityEngine;

namespace SoltaVex.GenericStore
{
    /// <summary>
    /// The version of the installed app bundle, as the backend and the save data know it.
    /// </summary>
    public class TrackedBundleVersion
    {
        private static TrackedBundleVersion _current;

        public static TrackedBundleVersion Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new TrackedBundleVersion(Application.version);
                }
                return _current;
            }
        }

        public string version { get; private set; }

        public TrackedBundleVersion(string version)
        {
            this.version = version;
        }
    }
}
