// Stand-in for Unity's UnityEngine.Networking upload and download handlers: the bytes sent with a request and
// the bytes received (as text, or as a texture whose size is read from the image header).
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
	public abstract class UploadHandler : System.IDisposable
	{
		internal byte[] _data;
		public byte[] data => _data;
		public string contentType { get; set; } = "application/octet-stream";
		public void Dispose() { }
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { _data = data; }
	}

	public class DownloadHandler : System.IDisposable
	{
		readonly MemoryStream _received = new MemoryStream();
		internal bool _complete;

		public bool isDone => _complete;

		public byte[] data { get { lock (_received) return _received.ToArray(); } }

		public string text => Encoding.UTF8.GetString(data);

		// called as bytes arrive (on the request's worker thread)
		internal void Receive(byte[] buffer, int count) { lock (_received) _received.Write(buffer, 0, count); }

		internal void Clear() { lock (_received) _received.SetLength(0); }

		public void Dispose() { }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler { }

	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		Texture2D _texture;

		// made on first read, on the main thread
		public Texture2D texture
		{
			get
			{
				if (_texture == null && _complete)
				{
					_texture = new Texture2D(2, 2);
					_texture.LoadImage(data);
				}
				return _texture;
			}
		}
	}
}
