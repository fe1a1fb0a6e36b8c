/*
 * Exception that also records which AssetSourceBase raised it, exposed through source.
 * OnlineAssetSource raises it when a forced update cannot reach the online manifest. Each
 * constructor mirrors a base Exception constructor and stores the thrower.
 */
using System;
using System.Runtime.Serialization;

namespace SoltaVex.Services.AssetManagement
{
	public class AssetSourceException : Exception
	{
        // //////////////////////////////////////////////////////////////// //
        // Members                                                          //
        // //////////////////////////////////////////////////////////////// //
        private AssetSourceBase _source;

        
        // //////////////////////////////////////////////////////////////// //
        // Properties                                                       //
        // //////////////////////////////////////////////////////////////// //
        public AssetSourceBase source { get { return _source; } }


        // //////////////////////////////////////////////////////////////// //
        // Constructors                                                     //
        // //////////////////////////////////////////////////////////////// //
        public AssetSourceException(AssetSourceBase thrower) : base() 
        {
            _source = thrower;
        }

        public AssetSourceException(AssetSourceBase thrower, string message) : base(message) 
        {
            _source = thrower;
        }

        public AssetSourceException(AssetSourceBase thrower, string message, Exception inner) : base(message, inner) 
        {
            _source = thrower;
        }

        /// <summary>
        /// This class adds no entries to SerializationInfo, so the thrower comes in as a separate
        /// argument rather than from info.
        /// </summary>
        public AssetSourceException(AssetSourceBase thrower, SerializationInfo info, StreamingContext context) : base(info, context) 
        {
            _source = thrower;
        }
	}
}
